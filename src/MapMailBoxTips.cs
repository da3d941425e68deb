/*
 * Shows or hides a mail-box indicator in response to global events: mail updates, local day
 * rollover and finished map changes recheck the count, opening the box hides it, and
 * hop-environment status changes recheck or hide it. Clicking this object opens the mail-box UI.
 */
using UnityEngine;
using QuabeRex;

public class MapMailBoxTips : MonoBehaviour {
	[SerializeField]
	GameObject _content;

	void Awake() {
		EventManager.RegisterEvent ("MailUpdateEvent", CheckMailCount);
		EventManager.RegisterEvent ("MailBoxOpenEvent", MailBoxOpenHandle);
		EventManager.RegisterEvent<HopEnvStatus> (HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
		EventManager.RegisterEvent (TimeManager.LocalCrossDayEvent, CheckMailCount);
		EventManager.RegisterEvent (HopEnvController.MapChangeFinishedEvent, CheckMailCount);

		EventTriggerListener listener = EventTriggerListener.Get (gameObject);
		listener.onClick += OnClick;
	}

	void OnDestroy() {
		EventManager.UnregisterEvent ("MailUpdateEvent", CheckMailCount);
		EventManager.UnregisterEvent ("MailBoxOpenEvent", MailBoxOpenHandle);
		EventManager.UnregisterEvent<HopEnvStatus> (HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
		EventManager.UnregisterEvent (TimeManager.LocalCrossDayEvent, CheckMailCount);
		EventManager.UnregisterEvent (HopEnvController.MapChangeFinishedEvent, CheckMailCount);
	}

	void CheckMailCount() {
		SetMailCount (MailManager.current.MailCount);
	}
		
	void MailBoxOpenHandle() {
		if (null != _content) {
			_content.SetActive (false);
		}
	}

	/// <summary>
	/// Any status other than Normal hides the indicator at once, without checking the mail count.
	/// </summary>
	void OnHopEnvStatusChanged(HopEnvStatus curState) {
		if (curState == HopEnvStatus.Normal) {
			CheckMailCount ();
		} else if (null != _content) {
			_content.SetActive (false);
		}
	}

	void SetMailCount(int count) {
		if (null != _content) {
			// Visible only with at least one mail, mail unlocked, a new day and Normal status; for
			// example, a count of 3 while the status is not Normal stays hidden.
			_content.SetActive (count > 0 && MailManager.current.IsUnLock() && MailManager.current.IsNewDay() 
				&& HopEnvController.Current.Status == HopEnvStatus.Normal);
		}
	}

	public void OnClick(GameObject obj) {
		MailManager.current.ShowMailBoxUI ();
	}
}
