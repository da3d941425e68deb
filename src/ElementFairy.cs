/*
 * A fairy element walks a road with directional animations and runs a small animation state
 * machine for still, idle, worried, happy, walk and checkpoint states. Entering Still turns into
 * Worried when the level has WORRIED_COUNT or fewer moves left. Spine completion returns Idle and
 * the road-cleaned happy state to Still. Every frame it also fades itself, and any
 * FairyDestination or Lollipop elements, by world position against the grid border. They are
 * opaque inside an inner rect, invisible outside an outer rect, and fade linearly between the two.
 */
using System.Collections.Generic;
using System.Linq;
using Firebase.Analytics;
using QuabeRex.Actions;
using Spine.Unity;
using UnityEngine;

public class ElementFairy : Element
{
    public enum State
    {
        None,
        // stop state
        Still,  // no alert
        Idle, // can be interrupted
        Worried,

        // onetime exclusive action, less priority
        HappyRoadCleaned,

        // ignore spine-exit
        Walk,
        // 出口播放口
        ExitintCheckPointTail,
        // 入口播放口
        EnteringCheckPointHead,

        // only one delegate effect callback when played
        DisapearDestination
    }

    public const string ANI_NAME_STILL = "still";
    public const string ANI_NAME_IDLE = "idle";
    public const string ANI_NAME_HAPPY = "happy";
    public const string ANI_NAME_WORRIED = "worried";
    public const string ANI_NAME_WALK_L = "walk_L";
    public const string ANI_NAME_WALK_U = "walk_U";
    public const string ANI_NAME_WALK_R = "walk_R";
    public const string ANI_NAME_WALK_D = "walk_D";
    public const string ANI_NAME_PORTAL = "portal";
    public const string ANI_NAME_ENTER = "enter";
    public const string ANI_NAME_CHEERS = "cheer";

    public const int WORRIED_COUNT = 5;
    public const int ROUND_COUNT_PLAY_IDLE = 4;
    public const float PERCENTIGE_PLAY_IDEL = 0.4f;

    /// <summary>
    /// Rounds left before an idle roll is allowed; reset to ROUND_COUNT_PLAY_IDLE after each idle
    /// starts.
    /// </summary>
    private int remainingRoundCountPlayIdle = ROUND_COUNT_PLAY_IDLE;

    /// <summary>
    /// Realtime stamp of the last accepted road-cleaned reaction, used to throttle repeats.
    /// </summary>
    private float lastShowAniTimeRoadCleaned;

    /// <summary>
    /// Read by ShowWalkAnim, so Walk stores it before changing state.
    /// </summary>
    private RoadNodeModel.NextRoadNodeDirection moveDir;
    
    /// <summary>
    /// Built once on the first refresh, so matching elements added later are not faded.
    /// </summary>
    private List<Element> eleNeadChangeAlphaOutofBorder;
    private GridBorder gridBorder;
    private Rect innerRange;
    private Rect outerRange;

    private State state;

    #region invoking by code
    public void OnRoadCleaned()
    {
        // Calls within 0.2 s of real time of the last accepted one are ignored.
        if(Time.realtimeSinceStartup - lastShowAniTimeRoadCleaned < 0.2f)
        {
            return;
        }

        lastShowAniTimeRoadCleaned = Time.realtimeSinceStartup;

        SetState(State.HappyRoadCleaned);
    }

    public void OnRoundEnded()
    {
        remainingRoundCountPlayIdle--;
        // From the fourth round on, each round has a 40% chance to play idle. The counter keeps
        // falling below zero until a roll succeeds.
        if (remainingRoundCountPlayIdle <= 0 && MTRandom.NextDouble() < PERCENTIGE_PLAY_IDEL)
        {
            ResetRemainingRoundCount();
            
            SetState(State.Idle);
        }
    }
    #endregion

    void Update()
    {
        RefreshAlphaRange();
        RefreshElementsAlpha();
    }

    bool IsWorried()
    {
        return LevelController.Current.level.moves <= WORRIED_COUNT;
    }

    public void ResetRemainingRoundCount()
    {
        remainingRoundCountPlayIdle = ROUND_COUNT_PLAY_IDLE;
    }

    #region flicker
    private void RefreshAlphaRange()
    {
        // FindObjectOfType is retried every frame until a border exists; until then the ranges
        // keep their old values.
        if (gridBorder == null)
        {
            gridBorder = GameObject.FindObjectOfType<GridBorder>();
        }

        if (gridBorder == null)
        {
            return;
        }
        
        Rect borderRef = gridBorder.borderRange;
        float tileScale = LevelController.Current.boardScale;

        // For example, with a border spanning x 0..8 and tileScale 1, the inner range spans
        // 0.5..7.5 and the outer range spans −0.1..8.1.
        innerRange = new Rect(
            borderRef.xMin + tileScale * 0.5f,
            borderRef.yMin + tileScale * 0.5f,
            borderRef.width - tileScale,
            borderRef.height - tileScale);
        
        // 棋盘tile与过关tile之间有一段较长距离，所以paddingScale要比较小
        outerRange = new Rect(
            borderRef.xMin - tileScale * 0.1f,
            borderRef.yMin - tileScale * 0.1f,
            borderRef.width + tileScale * 0.2f,
            borderRef.height + tileScale * 0.2f);
    }

    private void RefreshElementsAlpha()
    {
        if (eleNeadChangeAlphaOutofBorder == null)
        {
            eleNeadChangeAlphaOutofBorder = new List<Element>();
            var items = LevelController.Current.currGridView.items;
            foreach (var item in items)
            {
                if (item.Value != null && item.Value.gameObject != null && item.Value is Element)
                {
                    Element ele = item.Value as Element;
                    if (ele.element.type == ElementType.FairyDestination ||
                        ele.element.type == ElementType.Lollipop)
                    {
                        eleNeadChangeAlphaOutofBorder.Add(ele);
                    }
                }
            }
        }

        UpdateElementAlpha(this);

        foreach (var item in eleNeadChangeAlphaOutofBorder)
        {
            UpdateElementAlpha(item);
        }
    }

    /// <summary>
    /// A null element is skipped. Between the rects, d is how far the position lies outside the
    /// inner rect on its worse axis, divided by the horizontal gap between the two right edges.
    /// With the ranges above, x = 7.8 gives dx = |7.8−4| − 3.5 = 0.3, and a = 1 − 0.3/0.6 = 0.5.
    /// </summary>
    private void UpdateElementAlpha(Element ele)
    {
        if (ele == null)
        {
            return;
        }

        float x = ele.transform.position.x;
        float y = ele.transform.position.y;

        Vector2 itemPos = new Vector2(x, y);
        float a = 0;

        if (innerRange.Contains(itemPos))
        {
            a = 1;
        }
        else if (!outerRange.Contains(itemPos))
        {
            a = 0;
        }
        else
        {
            float dx = Mathf.Abs(x - innerRange.center.x) - innerRange.width * 0.5f;
            float dy = Mathf.Abs(y - innerRange.center.y) - innerRange.height * 0.5f;

            var d = Mathf.Max(dx, dy);

            a = 1 - (d / (outerRange.xMax - innerRange.xMax));
        }

        ele.anim.Skeleton.A = a;
    }
    #endregion
    
    #region change state body
    public override void ShowStillAnim()
    {
        SetState(State.Still);
    }

    public void ShowStillAnimIner()
    {
        ShowAnim(ANI_NAME_STILL, true);
    }

    public void ShowIdleAnim()
    {
        ShowAnim(ANI_NAME_IDLE, false);
    }

    public void ShowHappyAnim()
    {
        SoundManager.Instance.GirlFly();
        ShowAnim(ANI_NAME_HAPPY, false);
    }

    public void ShowWorriedAnim()
    {
        ShowAnim(ANI_NAME_WORRIED, true);
    }

    public void ShowWalkAnim()
    {
        switch (moveDir)
        {
            case RoadNodeModel.NextRoadNodeDirection.Left:
                ShowAnim(ANI_NAME_WALK_L, true);
                break;
            case RoadNodeModel.NextRoadNodeDirection.Up:
                ShowAnim(ANI_NAME_WALK_U, true);
                break;
            case RoadNodeModel.NextRoadNodeDirection.Right:
                ShowAnim(ANI_NAME_WALK_R, true);
                break;
            case RoadNodeModel.NextRoadNodeDirection.Down:
                ShowAnim(ANI_NAME_WALK_D, true);
                break;
            default:
                break;
        }
    }

    public void ShowPortalAnim()
    {
        ShowAnim(ANI_NAME_PORTAL, false);
    }

    public void ShowEnterAnim()
    {
        ShowAnim(ANI_NAME_ENTER, false);
    }

    public void ShowCheersAnim()
    {
        ShowAnim(ANI_NAME_CHEERS, false);
    }

    #endregion

    #region call by spine when done
    /// <summary>
    /// Only Idle and HappyRoadCleaned react to a finished animation, both returning to Still. The
    /// base handler is not called.
    /// </summary>
    public override void OnAnimCompleteDelegate(Spine.TrackEntry trackEntry)
    {
        switch (state)
        {
            case State.Idle:
                SetState(State.Still);
                break;

            case State.HappyRoadCleaned:
                SetState(State.Still);
                break;
        }
    }
    #endregion

    public void ResetAni()
    {
    }

    #region change state head

    public void Walk(RoadNodeModel.NextRoadNodeDirection moveDir)
    {
        this.moveDir = moveDir;

        SetState(State.Walk);
    }

    #endregion

    #region basic
    /// <summary>
    /// Returns silently when there is no animation component or no animation of that name.
    /// Otherwise it resets to the setup pose, switches the animation and advances it by startTime.
    /// It then runs LateUpdate twice right away instead of waiting for the frame's own pass.
    /// </summary>
    public void ShowAnim(string animName, bool loop = false, float startTime = 0)
    {
        if (anim == null)
        {
            return;
        }

        var animationState = _anim.Skeleton.Data.FindAnimation(animName);
        if (animationState == null)
        {
            return;
        }

        _anim.loop = loop;
        _anim.Skeleton.SetToSetupPose();
        _anim.AnimationName = animName;
        _anim.Update(startTime);

        _anim.LateUpdate();
        _anim.LateUpdate();
    }

    public void SetState(State state)
    {
        // The state is stored before any animation starts, so the completion callback sees the new
        // state. None and any state without a case are only recorded.
        this.state = state;
        switch (state)
        {
            case State.Still:
                TestWorried();
                break;

            case State.Idle:
                ShowIdleAnim();
                break;

            case State.HappyRoadCleaned:
                ShowHappyAnim();
                break;

            case State.Worried:
                ShowWorriedAnim();
                break;

            case State.Walk:
                ShowWalkAnim();
                break;

            case State.EnteringCheckPointHead:
                ShowEnterAnim();
                break;

            case State.DisapearDestination:
                ShowCheersAnim();
                break;

            case State.ExitintCheckPointTail:
                ShowPortalAnim();
                break;
        }
    }

    /// <summary>
    /// This check decides between Worried and the looping still animation, so Still always shows
    /// one of the two.
    /// </summary>
    void TestWorried()
    {
        if (IsWorried())
        {
            SetState(State.Worried);
        }
        else
        {
            ShowStillAnimIner();
        }
    }

    /// <summary>
    /// Returns true if the current state is among the arguments; with no arguments it is always
    /// false.
    /// </summary>
    public bool TestStates(params State[] states)
    {
        foreach (var s in states)
        {
            if (s == state)
            {
                return true;
            }
        }
        return false;
    }
    #endregion
}
