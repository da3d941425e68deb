/*
 * Animates a telephone element whose pose depends on whether the grid model reports it as the
 * current telephone. Only a phone that is current at InitView listens for the level-start event,
 * and it unregisters on the first firing or on destroy, whichever comes first. BeginRing schedules
 * the silent-to-ringing transition 0.2 s later through Update, and RingOff plays the reverse. When
 * either transition completes, ShowStillAnim picks the ringing pose for the current phone once
 * play is under way, and the quiet pose otherwise.
 */
using UnityEngine;
using QuabeRex;

public class ElementTelephone : Element
{
    private const string ANIM_NAME_STILL1 = "still_1";
    private const string ANIM_NAME_STILL2 = "still_2";
    private const string ANIM_NAME_SHOW = "show";
    private const string ANIM_NAME_FLYING = "flying";
    private const string ANIM_NAME_CLICK = "click";
    private const string ANIM_NAME_ARRIVED = "arrived";
    private const string ANIM_NAME_SLIENT_TO_RINGING = "strike_1";
    private const string ANIM_NAME_RINGING_TO_SLIENT = "strike_2";

    /// <summary>
    /// Seconds left before the ringing transition. It is positive only while a ring is pending, and
    /// calling BeginRing during a wait restarts it at 0.2.
    /// </summary>
    private float _delayRing;
    /// <summary>
    /// True while the level-start handler is registered, so the handler is removed only once.
    /// </summary>
    private bool _neadUnRegiestEvent;

    protected override void InitView()
    {
        base.InitView();
        _needToPlayStillAfterClick = true;
        if (IsCurrentTelephone())
        {
            //只有这个电话刚开始的时候 并且是当前电话的时候 会播放动画 其他时候都是幽灵状态
            _neadUnRegiestEvent = true;
            EventManager.RegisterEvent("LevelController_LEVEL_DOSTART_EVENT", ShowStillLevelBegin);
        }
        else
        {
            _neadUnRegiestEvent = false;
        }
    }

    /// <summary>
    /// 在关卡第一次开始的时候
    /// 播放关卡开始相关的动画
    /// </summary>
    void ShowStillLevelBegin()
    {
        ShowStillAnim();
        if (_neadUnRegiestEvent)
        {
            _neadUnRegiestEvent = false;
            EventManager.UnregisterEvent("LevelController_LEVEL_DOSTART_EVENT", ShowStillLevelBegin);
        }
    }

    private void OnDestroy()
    {
        if (_neadUnRegiestEvent)
        {
            _neadUnRegiestEvent = false;
            EventManager.UnregisterEvent("LevelController_LEVEL_DOSTART_EVENT", ShowStillLevelBegin);
        }
    }

    public override void OnHPChange()
    {
        base.OnHPChange();
        if (model.isDead)            
        {
            //移除电话的时候移除当前电话缓存的电话元素
            SoundManager.Instance.PlaySoundTelephone(SoundManager.TelephoneSoundType.Clear, 0.05f);
            // On death the phone is dropped from the model's sorted telephone list, unless it is
            // the current phone.
            if (LevelController.Current.currGridView.model.telephoneCurrent != null &&
    LevelController.Current.currGridView.model.telephoneCurrent.Value != element)
            {
                LevelController.Current.currGridView.model.telephoneSorted.Remove(element);
            }
        }
    }

    /// <summary>
    /// Ringing pose only for the current phone once play is past None and Start.
    /// </summary>
    public override void ShowStillAnim()
    {
        if (IsCurrentTelephone() == true && LevelController.Current != null
            && LevelController.Current.PlayStep != LevelPlayStep.None 
            && LevelController.Current.PlayStep != LevelPlayStep.Start)
        {
            ShowAnim(ANIM_NAME_STILL2, true);
        }
        else
        {
            ShowAnim(ANIM_NAME_STILL1, true);
        }
    }

    /// <summary>
    /// Any requested animation is replaced by the still pose chosen for this phone's status.
    /// </summary>
    protected override void UpdateAnimSkin(string animName, bool loop = false, float startTime = 0)
    {
        ShowStillAnim();
    }

    public override void OnAnimCompleteDelegate(Spine.TrackEntry trackEntry)
    {
        base.OnAnimCompleteDelegate(trackEntry);
        if (trackEntry.Animation.Name == ANIM_NAME_SLIENT_TO_RINGING 
            || trackEntry.Animation.Name == ANIM_NAME_RINGING_TO_SLIENT)
        {
            ShowStillAnim();
        }
    }

    private void Update()
    {
        if (_delayRing > 0)
        {
            _delayRing -= Time.deltaTime;
            // Plays once when the countdown crosses zero; afterwards _delayRing stays at or below
            // zero until BeginRing is called.
            if (_delayRing <= 0)
            {
                ShowAnim(ANIM_NAME_SLIENT_TO_RINGING);
            }
        }
    }

    public void RingOff()
    {
        ShowAnim(ANIM_NAME_RINGING_TO_SLIENT, false,0,true);
    }

    public void BeginRing()
    {
        _delayRing = 0.2f;
    }

    public override void ShowClickAnim()
    {
        //只有是当前的时候播放
        if (IsCurrentTelephone() == true)
        {
            SoundManager.Instance.PlaySoundTelephone(SoundManager.TelephoneSoundType.Ring);
        }
        // The click animation does not reset to the setup pose, and the ring sound above plays
        // only for the current phone.
        ShowAnim(ANIM_NAME_CLICK,false,0,false);
    }

    bool IsCurrentTelephone()
    {
        return LevelController.Current.currGridView.model.IsCurrentTelephone(element);
    }
}
