/*
 * Shows one skin entry with selected, unselected and new-unlock views, using the panel, status and
 * skin info stored by UpdateItem. UpdateItem must run before UpdateSelected or OnClick, which read
 * those fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkinChoiceItem : MonoBehaviour
{
    #region Structure Variables
    public Image icon;
    [Tooltip("unselected view.")]
    [SerializeField]
    private GameObject _unselected;
    [Tooltip("new skin.")]
    [SerializeField]
    private GameObject _new;
    [Tooltip("selected view.")]
    [SerializeField]
    private GameObject _selected;

    SkinStatus _skinStatus;
    SkinInfoItem _skinItem;
    SkinCustomizePanel _skinCustomizePanel;
    #endregion


    public void UpdateItem(SkinCustomizePanel skinCustomizePanel, SkinStatus skinStatus, SkinInfoItem skinItem)
    {
        _skinCustomizePanel = skinCustomizePanel;
        _skinStatus = skinStatus;
        _skinItem = skinItem;
    }

    public void UpdateSelected(bool value)
    {
        _selected.SetActive(value);
        _unselected.SetActive(!value);
        // The new badge appears only while the item is unselected and the status still flags this
        // skin's index.
        _new.SetActive(!value && _skinStatus.IsNewUnlockSkin(_skinItem.index));
    }

    public void OnClick()
    {
        // Clicking an item that is already selected does nothing.
        if (_unselected.activeSelf)
        {
            //클릭음
            SoundManager.Instance.ButtonOn();

            _skinStatus.RemoveNewUnlockSkin(_skinItem.index);
            _skinCustomizePanel.SelectItem(this);
        }
    }
}
