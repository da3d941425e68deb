/*
 * Shows a popup card for a random board-game grid. When showing starts it reads the current
 * random-grid config from the main UI's user model. It applies that config's skin to both Spine
 * skeletons and uses it as the card label's key tail, then shows either an item-count label or an
 * extra-move label. Both skeletons play "in" and then loop "still". Completion events from the
 * SkeletonGraphic finish the show once "in" ends, and after "out" ends they finish the hide and
 * broadcast VIEW_CLOSED.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class BoardGameActivityRandomView : PopupPanel
{
    [SerializeField]
    [Tooltip("卡牌Spine")]
    private SkeletonGraphic _cardSpine;

    [SerializeField]
    [Tooltip("卡牌骨骼Spine")]
    private SkeletonAnimation _cardBoneSpine;

    [SerializeField]
    [Tooltip("卡牌文本")]
    private UITextLanguage _cardLabel;

    [SerializeField]
    [Tooltip("道具数奖励文本")]
    private Text _numPropLabel;

    [SerializeField]
    [Tooltip("加步数奖励文本")]
    private Text _numMoveLabel;

    [SerializeField]
    [Tooltip("点击继续文本")]
    private Text _continueLabel;

    private BoardGameActivityRandomGridConfig _currConfig;

    /// <summary>
    /// Raised once the "out" animation completes, right after the hide effect is reported done.
    /// </summary>
    public const string VIEW_CLOSED = "BoardGameActivityRandomView_VIEW_CLOSED";

    /// <summary>
    /// Clicks on the overlay are ignored while a show or hide transition runs, so tapping during
    /// "in" or "out" cannot request a second hide.
    /// </summary>
    public override void BoxOverlayClick()
    {
        if (IsShowingOrHiding())
        {
            return;
        }
        PopupPanelManager.Current.HideBoardGameActivityRandomView(this);
    }
    protected override void OnShowEffectStart()
    {
        _cardBoneSpine.CloseAutoCheck();
        _cardSpine.AnimationState.Complete += OnAnimComplete;

        // The config is read only when showing starts, so the user model's RandomGridConfig must
        // already be set before this popup opens.
        _currConfig = BoardGameActivityMainUI.Current.UserModel.RandomGridConfig;
        _cardSpine.Skeleton.SetSkin(_currConfig.Skin);
        _cardBoneSpine.Skeleton.SetSkin(_currConfig.Skin);
        _cardLabel.langKeyTail = _currConfig.Skin;

        // An item award takes priority over extra moves; with no award and an AddMove of zero or
        // less, neither count label is shown.
        if (_currConfig.Award != null)
        {
            _numPropLabel.text = _currConfig.Award.numToString();
            _numPropLabel.gameObject.SetActive(true);
            _numMoveLabel.gameObject.SetActive(false);
        }
        else if (_currConfig.AddMove > 0)
        {
            _numMoveLabel.text = QuabeRex.Utils.StringUtil.FormatXNum(_currConfig.AddMove);
            _numMoveLabel.gameObject.SetActive(true);
            _numPropLabel.gameObject.SetActive(false);
        }
        else
        {
            _numPropLabel.gameObject.SetActive(false);
            _numMoveLabel.gameObject.SetActive(false);
        }
        _cardLabel.gameObject.SetActive(true);
        // The continue prompt stays hidden until the "in" animation completes on the
        // SkeletonGraphic.
        _continueLabel.gameObject.SetActive(false);

        PlayAnim("in", false, 0);
        // "still" is queued on track 0 behind the non-looping "in", so it starts looping as soon
        // as the entrance ends.
        AddAnim("still", true, 0);

        base.OnShowEffectStart();
    }

    protected override void OnHideEffectStart()
    {
        PlayAnim("out", false, 0);

        // All labels disappear at the start of the hide, while "out" is still playing.
        _numPropLabel.gameObject.SetActive(false);
        _numMoveLabel.gameObject.SetActive(false);
        _cardLabel.gameObject.SetActive(false);
        _continueLabel.gameObject.SetActive(false);
        
        base.OnHideEffectStart();
    }

    /// <summary>
    /// Only "in" and "out" completions act here; the looping "still" and any other animation are
    /// ignored.
    /// </summary>
    public void OnAnimComplete(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.animation.Name == "in")
        {
            _continueLabel.gameObject.SetActive(true);
            OnShowEffectDone();
        }
        else if (trackEntry.animation.Name == "out")
        {
            OnHideEffectDone();
            QuabeRex.EventManager.ExecuteEvent(VIEW_CLOSED);
        }
    }

    /// <summary>
    /// The same animation goes to both skeletons so they stay in step; only the SkeletonGraphic's
    /// return value is passed back.
    /// </summary>
    private float PlayAnim(string animName, bool loop, float delay) {
        SpineUtil.PlayAnim(_cardBoneSpine, animName, loop, delay);
        return SpineUtil.PlayAnim(_cardSpine, animName, loop, delay);
    }

    private float AddAnim(string animName, bool loop, float delay) {
        SpineUtil.AddAnim(_cardBoneSpine, animName, loop, delay);
        return SpineUtil.AddAnim(_cardSpine, animName, loop, delay);
    }   
}
