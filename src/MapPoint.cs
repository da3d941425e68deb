/*
 * Runs one spot on the map where a fixed set of characters gather and perform. It decides whether
 * the spot may be used, walks its characters to their slots, plays either a configured cutscene or
 * a sequence of animations, and then releases the characters. TriggerAction starts a run,
 * OnCharactorMoveFinish counts arrivals, and CheckMoveNextAction picks the performance once every
 * character has arrived. Step, called from outside, advances the animation countdown through
 * DoMAction. StopAction ends a run from any stage and clears the run state, and per-point settings
 * come from MapPointConfig through MapPointItem.
 */
using UnityEngine;
using System.Collections.Generic;
using CinemaDirector;

public class MapPoint : MonoBehaviour
{
    public string id = string.Empty;

    /// <summary>
    /// Parallel to charactorPositions and charactorRotations: index i of each array describes the
    /// same character's slot, so all three need the same length.
    /// </summary>
    public string[] charactorIds;

    public Vector3[] charactorPositions;

    public Quaternion[] charactorRotations;

    /// <summary>
    /// True from TriggerAction until StopAction; move and cutscene callbacks that arrive while it
    /// is false are ignored.
    /// </summary>
    private bool _isAction;

    private bool _enable = true;

    /// <summary>
    /// Characters that have reached their slot in the current run; the performance starts when this
    /// count equals charactorIds.Length.
    /// </summary>
    private HashSet<MapCharactorObject> _finishMovingCharactor = new HashSet<MapCharactorObject>();

    private CinemaDirector.Cutscene _cutscene;

    /// <summary>
    /// Countdown for the animation phase, positive only while Step should keep calling DoMAction;
    /// set to mMaxCount + 1 when no cutscene plays.
    /// </summary>
    private int _leftMActionCount = 0;

    private string _anim = string.Empty;

    public bool Enable
    {
        get
        {
            return _enable;
        }
        set
        {
            _enable = value;
        }
    }

    /// <summary>
    /// Looked up in MapPointConfig on every access, so it is null, with an error logged, when id is
    /// not configured.
    /// </summary>
    public MapPointItem MapPointItem
    {
        get
        {
            return MapPointConfig.Current.GetItem(id);
        }
    }

	/// <summary>
	/// Clears run state without touching the characters or the cutscene, unlike StopAction.
	/// </summary>
	public void Reset()
	{
        _isAction = false;
        _finishMovingCharactor.Clear();
        _cutscene = null;
        _anim = string.Empty;
        _leftMActionCount = 0;
	}

    /// <summary>
    /// Any failing check returns false. The checks in order are: a map manager exists, the point is
    /// enabled, an activeActivity is in its started-to-completed period with resources ready, an
    /// unActiveActivity is not Started with resources ready, every listed character exists, and the
    /// configured unlock conditions hold.
    /// </summary>
    public bool IsActive()
    {
        if(MapManager.Current == null)
        {
            return false;
        }

        if(!this.Enable)
        {
            return false;
        }

        if(this.MapPointItem.activeActivity != ActivityType.Undefined)
        {
            if(!ActivityManager.IsStarted2Completed(QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(this.MapPointItem.activeActivity)) || !QuabeRex.Singleton<ActivityManager>.Instance.GetIsResReady(this.MapPointItem.activeActivity))
            {
                return false;
            }

            // BranchLevelEvent points are also gated by the beach activity config using the
            // player's maxWinCount; with no controller this extra check is passed.
            if (this.MapPointItem.activeActivity == ActivityType.BranchLevelEvent)
            {

                if (ActivityManager.IsStarted2Completed(QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(this.MapPointItem.activeActivity)) && QuabeRex.Singleton<ActivityManager>.Instance.GetIsResReady(this.MapPointItem.activeActivity))
                {
                    var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController<BeachActivityController>(ActivityType.BranchLevelEvent, false);
                    if (controller != null && BeachActivityConfig.Current.PointLocked(this.MapPointItem.id, controller.GetUserModel<BeachActivityUserModel>().maxWinCount))
                    {
                        return false;
                    }
                }
            }
        }

        if(this.MapPointItem.unActiveActivity != ActivityType.Undefined)
        {
            var status = QuabeRex.Singleton<ActivityManager>.Instance.GetActivityPeriod(this.MapPointItem.unActiveActivity);
            if (status == ActivityPeriod.Started && QuabeRex.Singleton<ActivityManager>.Instance.GetIsResReady(this.MapPointItem.unActiveActivity))
            {
                return false;
            }
        }

        for(int i = 0; i < charactorIds.Length; i++)
        {
            if(MapManager.Current.GetMapCharactorObject(charactorIds[i]) == null)
            {
                return false;
            }
        }

        return this.IsUnlock();
    }

    public bool IsUnlock()
    {
        return MapPointConfig.Current.ItemIsActive(this.id, MapManager.Current.User);
    }

	public bool IsAction()
	{
        return _isAction;
	}

	public bool IsBoss()
	{
        return MapPointConfig.Current.ItemIsBoss(this.id, MapManager.Current.User);
	}

    /// <summary>
    /// Beyond IsActive, a run can start only when none of the mutexPoints is mid-run and every
    /// character reports free status; checkMapPoint is handed on to IsFreeStatus.
    /// </summary>
    public bool CanAction(bool checkMapPoint = true)
    {
        if(IsActive())
        {
            for(int i = 0; i < this.MapPointItem.mutexPoints.Count; i++)
            {
                if(MapManager.Current.MapPoints[this.MapPointItem.mutexPoints[i]].IsAction())
                {
                    return false;
                }
            }
            for(int i = 0; i < charactorIds.Length; i++)
            {
                if(!(MapManager.Current.GetMapCharactorObject(charactorIds[i]).IsFreeStatus(checkMapPoint, true)))
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only points of type 0 add themselves to each of their characters' idle point lists on the
    /// given manager.
    /// </summary>
    public void AddIdelPoints(MapManager mapManager)
    {
        if(this.MapPointItem.type != 0)
        {
            return;
        }
        for(int i = 0; i < charactorIds.Length; i++)
        {
            mapManager.GetIdelPoints(charactorIds[i]).Add(this);
        }
    }

	/// <summary>
	/// Places the character at its slot when its id is listed; the first matching index wins, and
	/// false means this point has no slot for it.
	/// </summary>
	public bool InitCharactors(MapCharactorObject charactor)
	{
        for(int i = 0; i < charactorIds.Length; i++)
        {
            if(charactorIds[i] == charactor.id)
            {
                charactor.transform.position = charactorPositions[i];
                charactor.transform.rotation = charactorRotations[i];
                return true;
            }
        }
        return false;
	}

	/// <summary>
	/// Starting a second time is a no-op. Without manual, a character whose LastMapPoint is already
	/// this point counts as arrived in place; every other character is sent to its slot with
	/// OnCharactorMoveFinish as the arrival callback.
	/// </summary>
	public void TriggerAction(bool manual = false)
	{
        if(IsAction())
        {
            return;
        }

        _isAction = true;

        for(int i = 0; i < charactorIds.Length; i++)
        {
            var charactor = MapManager.Current.GetMapCharactorObject(charactorIds[i]);
            // Read before SetCurrMapPoint assigns this point.
            var lastPoint = charactor.LastMapPoint;
            charactor.SetCurrMapPoint(this, false);
            if(!manual && lastPoint == this)
            {
                _finishMovingCharactor.Add(charactor);
            }
            else
            {
                charactor.MoveTo(charactorPositions[i], charactorRotations[i], this.OnCharactorMoveFinish);
            }
        }

        // Covers runs where no character has to move, for example when all were already here or
        // charactorIds is empty; no move callback would come to start the performance.
        CheckMoveNextAction();
	}

	public void StopAction()
	{
        if(IsAction())
        {
            // Cleared first, so a StopAction reached again through OnCharactorMoveFinish or
            // OnCutscenePlayFinish during this teardown returns at the IsAction check.
            _isAction = false;

            _leftMActionCount = 0;

            for(int i = 0; i < charactorIds.Length; i++)
            {
                var charactor = MapManager.Current.GetMapCharactorObject(charactorIds[i]);
                // Characters still on their way get MoveTo(null, null); every character is then
                // released from this point.
                if(!_finishMovingCharactor.Contains(charactor))
                {
                    charactor.MoveTo(null, null);
                }
                charactor.SetCurrMapPoint(null, true);
            }

            _finishMovingCharactor.Clear();

            _anim = string.Empty;

            if(_cutscene != null)
            {
                _cutscene.Skip();
                _cutscene = null;
            }
        }
	}

    /// <summary>
    /// Arrival callback from MoveTo. An interrupted move aborts the whole run, and a normal arrival
    /// may complete the group.
    /// </summary>
    private void OnCharactorMoveFinish(MapCharactorObject charactor, bool interrupt)
    {
        if(IsAction())
        {
            _finishMovingCharactor.Add(charactor);
            if(interrupt)
            {
                this.StopAction();
            }
            else
            {
                CheckMoveNextAction();
            }
        }
    }

    /// <summary>
    /// Once every character has arrived, a random cutscene from the config is played and its finish
    /// ends the run. With no cutscene id, or when CutsceneManager returns null, the animation path
    /// is used instead.
    /// </summary>
    private void CheckMoveNextAction()
    {
        if(_finishMovingCharactor.Count == charactorIds.Length)
        {
            var cutsceneId = this.MapPointItem.RandomCutsceneId;
            bool manualStop = false;
            if(!string.IsNullOrEmpty(cutsceneId))
            {
                _cutscene = CutsceneManager.Current.Play(cutsceneId, CutsceneStartType.Point);
                if(_cutscene == null)
                {
                    manualStop = true;
                }
                else
                {
                    _cutscene.CutsceneFinished += this.OnCutscenePlayFinish;
                }
            }
            else
            {
                manualStop = true;
            }

            if(manualStop)
            {
                // Example: mMaxCount 3 gives 4, so the first DoMAction decrement lands on 3, which
                // forces an mAction to play.
                _leftMActionCount = this.MapPointItem.mMaxCount + 1;

                // A returned sAction plays first, and Step calls DoMAction once the characters are
                // free; an empty result goes straight to DoMAction.
                var anim = this.MapPointItem.GetRandomAction(this.MapPointItem.sActions);
                if(anim.Length > 0)
                {
                    for(int i = 0; i < charactorIds.Length; i++)
                    {
                        MapManager.Current.GetMapCharactorObject(charactorIds[i]).PlayAnim(anim);
                    }
                }
                else
                {
                    this.DoMAction();
                }

            }
        }
    }

    /// <summary>
    /// Each call uses up one count. The first call lands on mMaxCount and always picks an mAction;
    /// later calls pick one only when Random.Range(0, 1000) is even, about half the time. Reaching
    /// 0, losing that coin flip or getting an empty animation name stops the run, so at most
    /// mMaxCount mActions play, and none when mMaxCount is 0.
    /// </summary>
    private void DoMAction()
    {
        _leftMActionCount--;

        var manualStop = true;

        if(_leftMActionCount > 0)
        {
            if(_leftMActionCount == this.MapPointItem.mMaxCount || (_leftMActionCount <= this.MapPointItem.mMaxCount && Random.Range(0, 1000) % 2 == 0))
            {
                _anim = this.MapPointItem.GetRandomAction(this.MapPointItem.mActions);
                if(_anim.Length > 0)
                {
                    for(int i = 0; i < charactorIds.Length; i++)
                    {
                        MapManager.Current.GetMapCharactorObject(charactorIds[i]).PlayAnim(_anim);
                    }
                    manualStop = false;
                }
            }
        }

        if(manualStop)
        {
            this.StopAction();
        }
    }

    /// <summary>
    /// Cutscene completion ends the run through the same teardown as an outside StopAction.
    /// </summary>
    private void OnCutscenePlayFinish(object sender, CutsceneEventArgs e)
    {
        this.StopAction();
    }

    /// <summary>
    /// Advances the countdown only when every character is unpaused and its animation is free, so
    /// one animation finishes before the next is chosen.
    /// </summary>
    public void Step()
    {
        if(_leftMActionCount > 0)
        {
            bool nextStep = true;
            for(int i = 0; i < charactorIds.Length; i++)
            {
                var charactor = MapManager.Current.GetMapCharactorObject(charactorIds[i]);
                if(charactor.IsPuase() || !charactor.IsFreeAnim(false))
                {
                    nextStep = false;
                    break;
                }
            }
            if(nextStep)
            {
                this.DoMAction();
            }
        }
    }
}
