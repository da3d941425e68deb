/// <summary>
/// Base popup for an activity's quit confirmation. KeepPlaying hides it and, after a failed game,
/// calls ShowAdd5Box. OnClose hides it and carries out the quit named by the static quitSource.
/// Subclasses can set either delay so that Update runs the same action after a countdown; until
/// then, input and escape are ignored.
/// </summary>
public class LevelActivityQuitConfirm : PopupPanel
{
    /// <summary>
    /// Being static, this one value is shared by every quit panel;
    /// LevelActivityManager.TryShowQuitConfirm sets it.
    /// </summary>
    public static LevelQuitSource quitSource = LevelQuitSource.QuitWithoutMove;

    protected float _quitDelayTime = 0;
    protected float _continueDelayTime = 0;

    public virtual void KeepPlaying()
    {
        if (IsShowingOrHiding())
            return;
        KeepPlayingInternal();
    }

    void KeepPlayingInternal()
    {
        HideSelfBox();
        if(quitSource == LevelQuitSource.GameFailedQuit)
        {
            PopupPanelManager.Current.ShowAdd5Box(false);
        }
    }

    protected virtual void CloseQuitWithoutMove()
    {
        LevelController.Current.ComfirmQuitGameWithoutMove();
    }


    protected virtual void CloseGameFailedQuit()
    {
        LevelController.Current.OnAddFiveLevelHide(null);
    }

    protected virtual void CloseQuitWithMove()
    {
        LevelController.Current.ComfirmQuitGame();
    }


    public virtual void OnClose()
    {
        if (IsShowingOrHiding())
            return;
        CloseInternal();
    }

    void CloseInternal()
    {
        HideSelfBox();
        switch (quitSource)
        {
            case LevelQuitSource.QuitWithoutMove:
                CloseQuitWithoutMove();
                break;
            case LevelQuitSource.GameFailedQuit:
                CloseGameFailedQuit();
                break;
            case LevelQuitSource.QuitWithMove:
                CloseQuitWithMove();
                break;
            // Handled the same way as QuitWithMove.
            case LevelQuitSource.QuitWithMoveNotShowNormalQuitConfirm:
                CloseQuitWithMove();
                break;
        }
    }

    protected virtual void Update()
    {
        // Each countdown fires its action once: the value ends at or below zero, so later frames
        // skip it.
        if (_quitDelayTime > 0)
        {
            _quitDelayTime -= UnityEngine.Time.deltaTime;
            if (_quitDelayTime <= 0)
            {
                CloseInternal();
            }
        }

        if (_continueDelayTime > 0)
        {
            _continueDelayTime -= UnityEngine.Time.deltaTime;
            if (_continueDelayTime <= 0)
            {
                KeepPlayingInternal();
            }
        }
    }

    protected virtual void HideSelfBox()
    {
        PopupPanelManager.Current.HideBox(this);
    }

    /// <summary>
    /// Escape pressed while the panel is busy is consumed without action; otherwise it behaves like
    /// close and quits.
    /// </summary>
    public override bool CanEscape()
    {
        if (!base.CanEscape())
            return false;

        if (IsShowingOrHiding())
            return true;

        OnClose();
        return true;
    }

    public override bool IsShowingOrHiding()
    {
        // Pending countdowns count as busy, so KeepPlaying and OnClose do nothing until the
        // delayed action has run.
        return base.IsShowingOrHiding() || _quitDelayTime > 0 || _continueDelayTime > 0;
    }
}

/// <summary>
/// 退出种类：离开关卡
/// </summary>
public enum LevelQuitSource
{
    QuitWithoutMove = 0,
    GameFailedQuit = 1,
    /// <summary>
    /// 离开关卡。点击背景弹出退出界面，但是不移动光魔法，不弹出弹窗角标
    /// </summary>
    QuitWithMove = 2,
    /// <summary>
    /// 离开关卡。点击背景不弹出任何退出界面，直接退出，不移动光魔法，不弹出弹窗角标
    /// </summary>
    QuitWithMoveNotShowNormalQuitConfirm = 3,
    // Sources that some events' quit checks name; nothing quits with them.
    Normal,
    UI,
    SystemBack,
    ESCQuit,
    QuitButton,
    QuitOnGameBottomPanel,
    FirstChancetoQuit,
    LevelSuccessQuit,
}
