/*
 * Keeps its GameObject active only while the user reports activeTask as active, checking at Awake
 * and on every TaskInfo.FinishTaskEvent.
 */
using UnityEngine;

public class VisiableByTask : MonoBehaviour {

	public string activeTask = string.Empty;

	void Awake()
	{
		QuabeRex.EventManager.RegisterEvent<string> (TaskInfo.FinishTaskEvent, OnTaskFinished);
		// The handler ignores its argument, so this call just applies the starting state.
		OnTaskFinished (string.Empty);
	}

	void OnTaskFinished(string task)
	{
		// With no user yet, the object keeps its current active state.
		if (GameManager.Instance.User == null)
			return;
		gameObject.SetActive (GameManager.Instance.User.IsActive (activeTask));
	}


	void OnDestroy()
	{
		QuabeRex.EventManager.UnregisterEvent<string> (TaskInfo.FinishTaskEvent, OnTaskFinished);
	}
}
