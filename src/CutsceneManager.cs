/*
 * Plays cutscenes by name and tracks the ones currently running, each with the start type it was
 * launched with. Play loads the asset, prepares its character animations, can strip camera tracks,
 * subscribes the finish handler and raises the start event; OnCutsceneFinished undoes the per-type
 * state, raises the finish event and destroys the cutscene object. One block-type and one feedback
 * cutscene are held in dedicated fields, and a new one of either kind stops or skips the previous
 * one first. Other classes query running cutscenes through Has and Get and listen for the two
 * static event names.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex;

public class CutsceneManager : MonoBehaviour {
	#region 属性
	[SerializeField]
    MapCamera _camera;
	#endregion

	#region 数据
	CinemaDirector.Cutscene _currBlockCutscene;
	CinemaDirector.Cutscene _currFeedbackCutscene;
	/// <summary>
	/// Every cutscene started and not yet finished, mapped to the start type it was played with;
	/// destroyed entries can stay here until the next Play prunes them.
	/// </summary>
	Dictionary<CinemaDirector.Cutscene, CutsceneStartType> _cutscenes = new Dictionary<CinemaDirector.Cutscene, CutsceneStartType>();
	#endregion
		
	public CutsceneManager() {
	}
		
	/// <summary>
	/// Resolved through SingleObject on each access rather than cached here.
	/// </summary>
	public static CutsceneManager Current {
		get {
			return SingleObject.Get<CutsceneManager>();
		}
	}

    public static string CutsceneStartEvent = "CutsceneManagerCutsceneStart";
    public static string CutsceneFinishEvent = "CutsceneManagerCutsceneFinish";

    #region Event Manager
    public static string EventCutsceneTrigger = "Event_Cutscene_trigger";
    #endregion

    #region 公共方法

    /// <summary>
    /// 触发一个动效
    /// </summary>
    /// <returns>The play.</returns>
    /// <param name="cutsceneName">Cutscene name.</param>
    /// <param name="startType">打开镜头是否锁住屏幕</param>
    /// <param name="ignoreCamTrack">是否忽略自身镜头移动方式</param>
    public CinemaDirector.Cutscene Play(string cutsceneName, CutsceneStartType startType, bool trackable = false, bool ignoreCamTrack = false) {
		if (string.IsNullOrEmpty(cutsceneName)) {
			return null;
		}
        // isBlock covers every start type that Block.Has accepts, while isFeedback needs the exact
        // Feedback value; together they decide which tracked field is replaced.
        bool isBlock = CutsceneStartType.Block.Has(startType);
        bool isFeedback = startType == CutsceneStartType.Feedback;
		if (isBlock) {
            if (startType == CutsceneStartType.Task && MapManager.Current != null) {
                MapManager.Current.UpdateViews(true);
            }
			// The previous block cutscene is stopped before the new asset loads, whereas a running
			// feedback cutscene is skipped instead.
			if (_currBlockCutscene != null) {
				_currBlockCutscene.Stop();
			}
		}
        if (isFeedback && _currFeedbackCutscene != null) {
            _currFeedbackCutscene.Skip();
        }
        var cutscene = AssetUtility.GetCutscene(cutsceneName);
        if (cutscene == null) {
            MTDebug.LogError("[CutsceneManager] Play cutscene is not exist! cutscenName : " + cutsceneName);
            return null;
        }

		// With ignoreCamTrack, tracks that move the map camera object or its camera transform, and
		// every move-to-target camera track, are deactivated so the cutscene leaves the map camera
		// where it is.
		if (ignoreCamTrack && MapManager.Current!=null && MapManager.Current.mapCamera!=null) {
			var itemObjs = cutscene.GetComponentsInChildren<CinemaDirector.TransformItem>();
			for (int i=0; i<itemObjs.Length; i++) {
				if (itemObjs[i].Item != null) {
					if (itemObjs[i].Item == MapManager.Current.mapCamera.transform || itemObjs[i].Item == MapManager.Current.mapCamera.camera.transform) {
						itemObjs[i].gameObject.SetActive(false);
					}
				}
			}
			var trackMoveToTargets = cutscene.GetComponentsInChildren<CinemaDirector.CameraMoveToTarget>();
			for (int i = 0; i < trackMoveToTargets.Length; i++) {
				trackMoveToTargets[i].gameObject.SetActive(false);
			}
		}

        OnCutsceneLOaded(cutscene);

        // An instance that is already registered is returned without subscribing the finish
        // handler again or restarting playback; the animation preload and camera stripping above
        // have still run on it.
        if (_cutscenes.ContainsKey(cutscene)) {
            return cutscene;
        }
        cutscene.CutsceneFinished += OnCutsceneFinished;
        if (isBlock) {
            _currBlockCutscene = cutscene;
            // Block cutscenes switch the environment into cutscene status, show the black bars and
            // reset the orthographic size; OnCutsceneFinished reverses each of these.
            HopEnvController.Current.Status = HopEnvStatus.Cutscene;
            ContentUIBase<BlackBar>.Current.Show();
			_camera.SetOrthographicSizeToDefault();
        }
        if (isFeedback) {
            _currFeedbackCutscene = cutscene;
        }

        //处理Object被销毁之后依然存在的情况
        var cacheCutscenes = new List<CinemaDirector.Cutscene>(_cutscenes.Keys);
        // The keys are copied first because removing from a dictionary while enumerating it
        // throws; Unity's null comparison is true for destroyed objects.
        foreach (var cache in cacheCutscenes) {
            if (cache == null) {
                _cutscenes.Remove(cache);
            }
        }

        cutscene.trackable = trackable;
        _cutscenes.Add(cutscene, startType);
        // The start event fires before Play is called, so listeners see the cutscene registered
        // but not yet playing.
        EventManager.ExecuteEvent(CutsceneStartEvent, cutscene, startType);
		cutscene.Play();

        if (trackable) {
            Tracker.Instance.Track("startCutscene", new string[] { cutscene.name });
        }

        return cutscene;
    }

    public bool Has(string cutsceneName, bool isPath=false) {
        return Get(cutsceneName, isPath) != null;
    }

    public bool Has(CutsceneStartType startType) {
        return Get(startType) != null;
    }

    /// <summary>
    /// Compares names or asset paths ignoring case and returns the first registered match; with
    /// duplicates, which one is returned depends on dictionary enumeration order.
    /// </summary>
    public CinemaDirector.Cutscene Get(string cutsceneName, bool isPath = false) {
        foreach (var kv in _cutscenes) {
            // Entries are checked for null first, before the name is read.
            if (kv.Key == null) {
                continue;
            }
            var currCutsceneName = isPath ? kv.Key.path : kv.Key.name;
            if (string.Equals(currCutsceneName, cutsceneName, System.StringComparison.OrdinalIgnoreCase)) {
                return kv.Key;
            }
        }
        return null;
    }

    /// <summary>
    /// Block and Feedback return the tracked fields directly; any other type returns the first
    /// registered cutscene whose start type it accepts through Has, or null.
    /// </summary>
    public CinemaDirector.Cutscene Get(CutsceneStartType startType) {
        if (startType == CutsceneStartType.Block) {
            return _currBlockCutscene;
        } else if (startType == CutsceneStartType.Feedback) {
            return _currFeedbackCutscene;
        }
        foreach (var kv in _cutscenes) {
            if (kv.Key != null && startType.Has(kv.Value)) {
                return kv.Key;
            }
        }
        return null;
    }
    #endregion

    #region 事件处理
    /// <summary>
    /// Loads every cross-fade animation state on each actor before playback. Actors that have no
    /// Animator are skipped.
    /// </summary>
    void OnCutsceneLOaded(CinemaDirector.Cutscene cutscene) {
        var charGroups = cutscene.GetComponentsInChildren<CinemaDirector.CharacterTrackGroup>();
        for (int i = 0; i < charGroups.Length; i++) {
            var actor = charGroups[i].Actor;
            if (actor != null) {
                var animator = actor.GetComponent<Animator>();
                if (animator == null) {
                    continue;
                }
                var anims = charGroups[i].GetComponentsInChildren<CinemaDirector.CrossFadeAnimatorEvent>();
                for (int k = 0; k < anims.Length; k++) {
                    HopEnvController.LoadAnimBeforePlayCharactorAnim(animator, anims[k].AnimationStateName);
                }
            }
        }
    }

    /// <summary>
    /// The handler unsubscribes itself first, so it runs once per cutscene. The environment is
    /// restored only if it is still in cutscene status: beach party, Halloween and time-limited
    /// decor maps return to themselves, and any other last status goes to Normal.
    /// </summary>
    void OnCutsceneFinished(object sender, CinemaDirector.CutsceneEventArgs e) {
        var cutscene = (CinemaDirector.Cutscene)sender;
        cutscene.CutsceneFinished -= OnCutsceneFinished;
        var startType = _cutscenes[cutscene];
        if (startType == CutsceneStartType.Feedback) {
            _currFeedbackCutscene = null;
        }
        if (CutsceneStartType.Block.Has(startType)) {
            _currBlockCutscene = null;
			_camera.SetOrthographicSizeToDefault();
            if (HopEnvController.Current.Status == HopEnvStatus.Cutscene) {
                if (HopEnvController.Current.LastStatus == HopEnvStatus.BeachPartyMap) {
                    HopEnvController.Current.Status = HopEnvStatus.BeachPartyMap;
                } else if (HopEnvController.Current.LastStatus == HopEnvStatus.HalloweenMap) {
                    HopEnvController.Current.Status = HopEnvStatus.HalloweenMap;
                } else if(HopEnvController.Current.LastStatus == HopEnvStatus.TimeLimitedDecorMap){
                    HopEnvController.Current.Status = HopEnvStatus.TimeLimitedDecorMap;
                }else{
                    HopEnvController.Current.Status = HopEnvStatus.Normal;
                }
            }
            ContentUIBase<BlackBar>.Current.Hide();
        }
        if (cutscene.ClearCloseupCacheCharactorID && Closeup.Current != null) {
            Closeup.Current.ClearCacheCharactorIds();
        }
        // Removing before the finish event means listeners no longer find this cutscene through
        // Has or Get; the game object is destroyed last.
        _cutscenes.Remove(cutscene);
        EventManager.ExecuteEvent(CutsceneFinishEvent, cutscene, startType);
        Destroy(cutscene.gameObject);
    }

    public void StopAllCutScene() {
        // The live cutscenes are copied before stopping them, since a stop that raises
        // CutsceneFinished would remove entries from the dictionary during enumeration.
        var cacheCutscenes = new List<CinemaDirector.Cutscene>();
        foreach (var kv in _cutscenes) {
            if (kv.Key != null) {
                cacheCutscenes.Add(kv.Key);
            }
        }
        if (_currFeedbackCutscene != null) {
            cacheCutscenes.Add(_currFeedbackCutscene);
        }
        for (int i = 0; i < cacheCutscenes.Count; i++) {
            cacheCutscenes[i].Stop();
        }
    }
    #endregion
}
