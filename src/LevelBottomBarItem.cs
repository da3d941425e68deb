/*
 * Drives one booster button: it shows a locked, empty (plus icon) or owned state from the user's
 * max level and prop count. A click on a locked prop shows a lock tip, an owned count of zero
 * opens the buy box, and otherwise the click goes on to LevelBottomBar.Press. A lock tip hides
 * after three seconds or after a release anywhere outside a blocking UI element. Showing one tip
 * asks the bar to hide the tips of all other buttons.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine;
using MiniJSON;

public class LevelBottomBarItem : MonoBehaviour
{
    [SerializeField] private Image _lockBg;
    [SerializeField] private Image _unLockedBG;
    [SerializeField] private GameObject _lockTips;
    public GameObject numBg;
    public Text numText;
    public GameObject plusIcon;
    public Image daojuImage;
    public PropsType type;

    /// <summary>
    /// UI elements with this tag block a release from closing the lock tip.
    /// </summary>
    private const string BLOCK_TAG = "RaycastReciever";
    private const float AutoHideTime = 3f;
    private bool _isShowingTips;
    private float _tipsShowTimer;
    private bool _show;

    public bool Show
    {
        set
        {
            this._show = value;
            this.UpdateView();
        }
    }

    private void Update()
    {
        // If a release lands on non-blocking UI or hits nothing, the tip closes and that frame's
        // countdown is skipped.
        if (_isShowingTips && Input.GetMouseButtonUp(0) && CheckIsClickOnUnblockedUI(Input.mousePosition))
        {
            SetLockTipsVisiable(false);
            return;
        }

        this.OnUpdate();
    }

    /// <summary>
    /// Counts the tip's display time down from AutoHideTime and hides the tip once it reaches zero.
    /// </summary>
    public void OnUpdate()
    {
        if (_isShowingTips)
        {
            _tipsShowTimer -= Time.deltaTime;
            if (_tipsShowTimer <= 0)
            {
                SetLockTipsVisiable(false);
            }
        }
    }

    public void UpdateView()
    {
        // A hidden item deactivates its GameObject and skips the state refresh.
        this.gameObject.SetActive(this._show);
        if (!this._show)
        {
            return;
        }

        // Unlock state depends on the highest level reached, not on the current level.
        var isUnlock = PropConfig.Current.IsPropUnlock(this.type, GameManager.Instance.User.CurrMaxLevel);
        var numOfProps = GameManager.Instance.User.GetProp(this.type, true);

        if (isUnlock)
        {
            _lockBg.gameObject.SetActive(false);
            _unLockedBG.gameObject.SetActive(true);
            daojuImage.gameObject.SetActive(true);

            // With a count above zero the count background is shown; with zero a plus icon appears
            // instead.
            if (numOfProps > 0)
            {
                plusIcon.SetActive(false);
                numBg.SetActive(true);
            }
            else
            {
                numBg.SetActive(false);
                plusIcon.SetActive(true);
            }
        }
        else
        {
            _lockBg.gameObject.SetActive(true);
            _unLockedBG.gameObject.SetActive(false);
            _lockTips.SetActive(false);
        }
    }

    public void OnCliked()
    {
        if (!this._show)
        {
            return;
        }

        var lvCtrl = LevelController.Current;

        if (lvCtrl != null && !lvCtrl.IsOperatable(true))
        {
            return;
        }

        var isUnlock = PropConfig.Current.IsPropUnlock(this.type, GameManager.Instance.User.CurrMaxLevel);
        
        if (!isUnlock)
        {
            SetLockTipsVisiable(true);
            return;
        }

        var numOfProps = GameManager.Instance.User.GetProp(this.type, true);

        if (numOfProps <= 0)
        {
            PopupPanelManager.Current.ShowPropBuyBox(new PropBuyInfo((int)type, 2));
            TutorManager.Instance.TutoDone();
        }
        else
        {
            // Add5Moves acts at once, adding 5 moves and consuming one, and still reaches Press
            // below when that is allowed.
            if (type == PropsType.Add5Moves)
            {
                LevelController.Current.level.moves += 5;
                GameManager.Instance.User.ReduceProp(PropsType.Add5Moves, 1);
            }
            else if(LevelController.Current.CanUsePropWhenShowTutor && TutorManager.isTutorAct())
                TutorManager.Instance.TutoDone();

            if(LevelController.Current.CanUsePropWhenShowTutor || !TutorManager.isTutorAct())
                LevelBottomBar.Current.Press(this);
        }
    }

    private bool CheckIsClickOnUnblockedUI(Vector2 screenPos)
    {
        if (EventSystem.current != null)
        {
            PointerEventData eventData = new PointerEventData(EventSystem.current);
            eventData.position = new Vector2(screenPos.x, screenPos.y);

            List<RaycastResult> result = new List<RaycastResult>();
            EventSystem.current.RaycastAll(eventData, result);
            if (result.Count > 0)
            {
                // Only the topmost raycast hit is checked for the blocking tag.
                if (result[0].gameObject.CompareTag(BLOCK_TAG))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Asking to show a tip that is already shown restarts its 3-second timer.
    /// </summary>
    public void SetLockTipsVisiable(bool isVisiable)
    {
        if (this._isShowingTips == isVisiable)
        {
            if (this._isShowingTips)
            {
                this._tipsShowTimer = AutoHideTime;
            }
            return;
        }

        _lockTips.SetActive(isVisiable);
        this._isShowingTips = isVisiable;

        if (this._isShowingTips)
        {
            this._tipsShowTimer = AutoHideTime;
            // Hides the lock tips of all other buttons, so at most one is open after this call.
            LevelBottomBar.Current.OnShowLockTips(this.type);
        }
    }
}
