/*
 * After a task completes, finds the single unplayed event whose condition tasks are all finished
 * and plays its cutscene once the task's own build cutscene ends. The chosen event's name and
 * prefab path stay in fields between OnComplete and the delayed playback, so a later OnComplete
 * replaces them.
 */
using System.Collections;
using System.Collections.Generic;
using CinemaDirector;
using QuabeRex;
using UnityEngine;

public class EventCutsceneTrigger : MonoBehaviour
{
	#region DATA
	string _eventCutsceneName;
	string _eventCutscenePath;
	#endregion

	public static EventCutsceneTrigger Current
	{
		get { return SingleObject.Get<EventCutsceneTrigger>(); }
	}
    #region 公共方法(Public Method)
    /// <summary>
    /// Nothing happens unless exactly one event qualifies. The event cutscene path is built from
    /// the task's area id and the event id; the cutscene waited on is the task's end build
    /// cutscene, or its start build cutscene when the end id is empty.
    /// </summary>
    public void OnComplete(string taskName)
	{
		var allEventMayTriggerByTask = EventConfig.Current.GetAllEventsMayTriggerdBy(taskName);
		UserModel user = GameManager.Instance.User;
		List<EventConfigItem> unPlayedEvent = allEventMayTriggerByTask.FindAll(item => !user.IsEventPlayed(item.id));
		List<EventConfigItem> finishedConditionsEvent = unPlayedEvent.FindAll(unplayedEvent => unplayedEvent.conditions.TrueForAll(conditionTask => user.GetTaskInfo(conditionTask).Status == TaskStatus.Finish));
		if (finishedConditionsEvent.Count == 1)
		{
			var task = TaskConfig.Current.GetItem(taskName);
			_eventCutsceneName = finishedConditionsEvent[0].id;
			_eventCutscenePath = string.Format("Assets/Art/AbResources/Cutscence/{0}/{1}.prefab", task.areaId, _eventCutsceneName);
			EventManager.ExecuteEvent(CutsceneManager.EventCutsceneTrigger, _eventCutsceneName);
			if (task.eBuildCutsceneId == string.Empty)
			{
				StartCoroutine(PlayAfterTaskCutscene(task.sBuildCutsceneId));
			}
			else
			{
				StartCoroutine(PlayAfterTaskCutscene(task.eBuildCutsceneId));
			}
		}
	}

	/// <summary>
	/// Polls every frame until CutsceneManager has the task cutscene registered, then subscribes to
	/// its finish event.
	/// </summary>
	IEnumerator PlayAfterTaskCutscene(string taskCutsceneName)
	{
	    yield return new WaitUntil(() => CutsceneManager.Current.Has(taskCutsceneName));
        Cutscene cutscene = CutsceneManager.Current.Get(taskCutsceneName);
		cutscene.CutsceneFinished += OnCutsceneFinished;
	}
	#endregion

	#region 事件处理(Event Handle)
	void OnCutsceneFinished(object sender, CutsceneEventArgs e)
	{
		//这嵌套一个一帧，是为了戏剧等事件等待任务动画播放玩后，播放触发的事件动画，不至于太突兀
		StartCoroutine(PlayEventCutscene());
	}

	IEnumerator PlayEventCutscene()
	{
		yield return null;
        // Plays the stored prefab path as a trackable Event cutscene.
        CutsceneManager.Current.Play(_eventCutscenePath, CutsceneStartType.Event, true);
	}
	#endregion
}
