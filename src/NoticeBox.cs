/*
 * Popup shown when notifications are disallowed; its text is filled from a localized key on show.
 * Each button sends a tracking choice, "1" for confirm and "2" for not now, before asking the
 * manager to hide the popup with the stored info.
 */
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

public class NoticeBox : PopupPanel
{
	[SerializeField]
	private Text content;

	private NoticeBoxInfo _info;

	public void OnConfirm()
	{
		Singleton<NotificationManager>.Instance.TryRegisterLocalNotification();
		Tracker.Instance.TrackNotifySetting("1");
		PopupPanelManager.Current.HideNotiPromptBox(this, this._info, PopupPanelCloseType.OK);
	}

	public void OnNotNow()
	{
		Tracker.Instance.TrackNotifySetting("2");
		PopupPanelManager.Current.HideNotiPromptBox(this, this._info, PopupPanelCloseType.Close);
	}

	public override bool CanEscape()
	{
		if (!base.CanEscape())
		{
			return false;
		}
		// Escape is treated the same as pressing Not Now.
		OnNotNow();
		return true;
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		// This is null if the show data is not a NoticeBoxInfo, and it is passed on unchanged to
		// the hide call.
		_info = (_popupPanelAnimInfo.data as NoticeBoxInfo);
		content.text = LangConfig.Current.GetLangByKey("notification_disallowed");
	}
}
