/*
 * Shows an award panel for a video-ad reward, with an amount label, a generated icon and a Spine
 * background effect. Animator states, looked up by hash, drive opening and closing. Show replaces
 * any previous icon and plays the opening state. Hide plays the closing state once per Show, and
 * enabling the object snaps it to the closed state.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Actions;
using Spine.Unity;

public class TurplateAward : MonoBehaviour
{
    private int _animHashClosed;
    private int _animHashClosing;
    private int _animHashOpened;
    /// <summary>
    /// Holds the hash for the state named "Openning", spelled that way in Awake.
    /// </summary>
    private int _ainmHashOpening;

    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private SkeletonGraphic _awardPanelEffBg;
    [SerializeField]
    private Transform _awardPanelIconParent;
    [SerializeField]
    private Text _awardPanelNumText;

    private bool _isShowing = false;
    private GameObject _iconObj;

    void Awake()
    {
        _animHashClosed = Animator.StringToHash("Closed");
        _animHashClosing = Animator.StringToHash("Closing");
        _animHashOpened = Animator.StringToHash("Opened");
        _ainmHashOpening = Animator.StringToHash("Openning");
    }

    void OnEnable()
    {
        // Each time the object is enabled it starts in the closed state, whatever state it was
        // left in.
        HideImmediate();
    }

    public void Show(
        VideoAdsConfModel.RewardItem rewardItem
        )
    {
        _isShowing = true;
        _awardPanelNumText.text = rewardItem.item.numToString();
        if (_iconObj != null)
        {
            // Only one icon exists at a time. The previous one is destroyed here; Hide leaves it
            // in place until the next Show.
            Destroy(_iconObj);
        }
        GameObject iconObj = AddFiveAdsIcon.CreateIcon(rewardItem.item);
        _iconObj = iconObj;
        SpineUtil.PlayAnim(_awardPanelEffBg, "in", false);
        SpineUtil.AddAnim(_awardPanelEffBg, "still_1", true);
        if(iconObj != null)
        {
            iconObj.transform.SetParent(_awardPanelIconParent);
            iconObj.transform.localPosition = Vector3.zero;
            iconObj.transform.localScale = Vector3.one;
            iconObj.transform.localRotation = Quaternion.identity;
        }

        // Playing from normalized time 0 restarts the opening even if the panel was already
        // mid-animation.
        _animator.Play(_ainmHashOpening, 0, 0f);
    }

    public void HideImmediate()
    {
        _animator.Play(_animHashClosed, 0, 0f);
    }

    public void Hide()
    {
        // The _isShowing flag makes repeated Hide calls play the closing state and the "out"
        // effect only once.
        if (!this._isShowing)
        {
            return;
        }
        _animator.Play(_animHashClosing, 0, 0f);
        SpineUtil.PlayAnim(_awardPanelEffBg, "out", false);

        _isShowing = false;
    }
}
