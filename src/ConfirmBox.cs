/*
 * Fills an alert popup with an optional count-and-icon badge when its show effect starts, reading
 * a ConfirmBoxInfo from the popup's animation data.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class ConfirmBox : Alert
{
    [SerializeField]
    private Text _num;

    [SerializeField]
    private Image _icon;

    private ConfirmBoxInfo _confirmBoxInfo = new ConfirmBoxInfo();

    protected override void OnShowEffectStart()
    {
        _confirmBoxInfo = _popupPanelAnimInfo.data as ConfirmBoxInfo;

        base.OnShowEffectStart();

        // The badge's parent is shown only for a positive count with an icon set; zero, a negative
        // count or a null sprite hides it.
        if (_confirmBoxInfo.num > 0 && _confirmBoxInfo.icon != null)
        {
            _num.text = _confirmBoxInfo.num.ToString();
            _icon.sprite = _confirmBoxInfo.icon;

            _num.transform.parent.gameObject.SetActive(true);
        }
        else
        {
            _num.transform.parent.gameObject.SetActive(false);
        }
    }
}
