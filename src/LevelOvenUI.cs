/*
 * Drives a bake level's Spine oven animation and its progress bar as cake pieces are collected.
 * Start freezes a progress animation on track 1 and applies the cake skin from the bake
 * controller, while track 0 plays the idle, collect and open clips. AddTarget plays the collect
 * clip, raises currentCount and starts DelayAddProgress, which sets a new target track time after
 * a short pause. LateUpdate eases toward that target, and a collect that completes at the target
 * count opens the oven.
 */
using UnityEngine;
using QuabeRex;
using Spine.Unity;

//烘焙随机关卡
public class LevelOvenUI : MonoBehaviour
{
    public const string ANIM_NAME_STILL_CLOSED = "still_1";
    public const string ANIM_NAME_STILL_OPENED = "still_2";
    public const string ANIM_NAME_GROGRESS_GROWING = "plus";

    public const string ANIM_NAME_COLLECT = "strike";
    public const string ANIM_NAME_OPEN = "open";

    /// <summary>
    /// This is the progress track time that stands for a full bar. Progress maps linearly onto it
    /// by currentCount/targetCount.
    /// </summary>
    public const float GROGRESS_ANIM_TIME = 3.333333f;
    //收集烘焙要点之后 动画要反应一下悬念
    public const float DELAY_TIME_ADDPROGRESS = 0.5f;
    //收到要点之后 进度条的插值时间
    public const float PROGRESS_GROWING_TIME = 0.6f;

    [SerializeField] private SkeletonGraphic _even;

    /// <summary>
    /// Set in Awake, so current refers to the most recently awakened instance.
    /// </summary>
    private static LevelOvenUI _current;

    public static LevelOvenUI current
    {
        get { return _current;}
    }

    [HideInInspector] public int targetCount;
    [HideInInspector] public int currentCount;

    public Transform cakeFlyTarget;
    public Transform cakeFlyCtlEnd;
    
    private void Awake()
    {
        _current = this;
        if (_even == null)
            _even = GetComponentInChildren<SkeletonGraphic>(true);
        currentCount = 0;
    }

    private Spine.TrackEntry _progressAnimTrackEntry;
    private float _progressTimePointBeforeGrowing;
    private float _progressTimePointTarget;
    private float _progressGrowPassTime;
    void Start()
    {
        _even.AnimationState.Complete += OnAnimCompelete;
        _even.AnimationState.SetAnimation(0,ANIM_NAME_STILL_CLOSED,false);
        //IDLE动画播放中 调整当前已进展（设置当前activity上次游戏结束时的进展）
        _progressAnimTrackEntry = _even.AnimationState.SetAnimation(1,ANIM_NAME_GROGRESS_GROWING, false);
        // TimeScale 0 stops the progress track from playing on its own. LateUpdate sets its
        // TrackTime by hand to show progress.
        _progressAnimTrackEntry.TimeScale = 0;
        _progressAnimTrackEntry.TrackTime = 0;
        
        targetCount = BakeActivityConfig.Current.GetMinCakePieceCount();

        if (QuabeRex.Singleton<ActivityManager>.Instance.IsCanGetAwardsInLevel(ActivityType.HappyCooking,
            QuabeRex.Singleton<GameManager>.Instance.CurrLevelStatus))
        {
            //烘焙返回关卡要设置对应的烘焙蛋糕皮肤
            var tme = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.HappyCooking, false);
            if (tme != null && tme is BakeActivityController)
            {
                var bakeController = tme as BakeActivityController;
                var skinname = bakeController.GetLevelCakeSkin();
                if (!string.IsNullOrEmpty(skinname))
                {   
                    try
                    {
                        if (_even.Skeleton == null)
                        {
                            MTDebug.LogError("LevelOvenUI::_anim.Skeleton 为空");
                            // Returning here only skips applying the skin, which is the last step
                            // of Start.
                            return;
                        }
                            
                        _even.Skeleton.SetSkin(skinname);
                    }
                    catch
                    {
                        // SetSkin throws on an unknown skin name, so the error is caught and
                        // logged rather than breaking Start.
                        MTDebug.LogError("找不到糕点皮肤：" + skinname);
                    }
                }
                else
                {
                    MTDebug.LogError("找不到糕点皮肤：(空)");
                }
            }
        }
        
    }

    //动画播放完之后 如果已经达到目标数 设置为卸下蛋糕状态 
    private void OnAnimCompelete(Spine.TrackEntry trackEntry)
    {
        if (gameObject == null) return;
        if (!gameObject.activeInHierarchy) return;
        if( trackEntry == null||trackEntry.Animation == null) return;
        if (this._even.AnimationState == null) return;

        if (trackEntry.Animation.name == ANIM_NAME_COLLECT)
        {
            //达到目标数时开门
            if (currentCount == targetCount)
            {
                this._even.AnimationState.SetAnimation(0,ANIM_NAME_OPEN,false);
                this._even.AnimationState.SetAnimation(1,ANIM_NAME_OPEN,false);
            }
        }
        else if(trackEntry.Animation.name == ANIM_NAME_OPEN)
        {
            this._even.AnimationState.SetAnimation(0,ANIM_NAME_STILL_OPENED,false);
        }
        
    }


    private System.Collections.IEnumerator DelayAddProgress()
    {
        if (_progressAnimTrackEntry == null) yield break;
        yield return new WaitForSeconds(DELAY_TIME_ADDPROGRESS);
        // For example, targetCount 4 and currentCount 1 give 3.333333 * 1 / 4 ≈ 0.833 of track
        // time.
        _progressTimePointTarget = this.currentCount*GROGRESS_ANIM_TIME / this.targetCount;
        // Resetting the pass time restarts LateUpdate's easing from the track time captured on the
        // next line.
        _progressGrowPassTime = 0;
        _progressTimePointBeforeGrowing = _progressAnimTrackEntry.TrackTime;
    }


    private void LateUpdate()
    {
        // TrackTime eases linearly over 0.6 s from the captured start to the target and is halfway
        // there at 0.3 s. Clamping the pass time makes the last frame land exactly on the target.
        if (_progressGrowPassTime < PROGRESS_GROWING_TIME)
        {
            _progressGrowPassTime += UnityEngine.Time.deltaTime;
            if (_progressGrowPassTime >= PROGRESS_GROWING_TIME)
            {
                _progressGrowPassTime = PROGRESS_GROWING_TIME;
            }
            _progressAnimTrackEntry.TrackTime = _progressTimePointBeforeGrowing +
                                                (this._progressTimePointTarget -
                                                 _progressTimePointBeforeGrowing)*this._progressGrowPassTime/
                                                PROGRESS_GROWING_TIME;
        }
    }


    public void AddTarget()
    {
        if (gameObject == null) return;
        if (!gameObject.activeInHierarchy) return;
        // Collects with no target, or past it, are ignored, so currentCount never exceeds
        // targetCount.
        if (targetCount <= 0 || currentCount >= targetCount) return;

        _even.AnimationState.SetAnimation(0, ANIM_NAME_COLLECT, false);

        currentCount++;

        StartCoroutine(DelayAddProgress());
    }

    public void CheatCompelete()
    {
        if(!Singleton<GameManager>.Instance.IsCheat) return;
        if (targetCount <= 0 || currentCount >= targetCount) return;

        // Jumping straight to the target lets the collect completion open the oven and the bar
        // ease to full after the usual delay.
        currentCount = targetCount;

        _even.AnimationState.SetAnimation(0, ANIM_NAME_COLLECT, false);

        StartCoroutine(DelayAddProgress());
    }
}
