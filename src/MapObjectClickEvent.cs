/*
 * Fires the QuabeRex event named by eventName whenever this object is clicked, subscribing in
 * Awake and unsubscribing in OnDestroy.
 */
using UnityEngine;

public class MapObjectClickEvent : MonoBehaviour
{
	public string eventName;

	void Awake ()
	{
		EventTriggerListener.Get (gameObject).onClick += OnClick;
	}

	void Start ()
	{
	
	}

	void Update ()
	{
	
	}

	void OnDestroy()
	{
		EventTriggerListener.Get (gameObject).onClick -= OnClick;
	}

	void OnClick(GameObject go)
	{
		QuabeRex.EventManager.ExecuteEvent (eventName);
	}
}
