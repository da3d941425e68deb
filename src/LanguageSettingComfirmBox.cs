/*
 * Confirmation popup for a language change. OnSure writes the pending code from the popup's data
 * into LangConfig, starts hiding and broadcasts ON_SURE. Once the hide effect finishes, it flags
 * LoadingTips to send a language-change event and reloads the map scene. Each show clears the
 * reload flag.
 */
using UnityEngine;
using QuabeRex;

public class LanguageSettingComfirmBox : PopupPanel {
   public const string ON_SURE = "LanguageSettingComfirmBox_SURE";
	private bool _changeSceneAfterClosed;
	public override bool CanEscape()
	{
		if (!base.CanEscape())
			return false;
		OnClose();
		return true;
	}
	protected override void OnHideEffectDone()
	{
		base.OnHideEffectDone();
		if (_changeSceneAfterClosed)
		{
			_changeSceneAfterClosed = false;
			LoadingTips.Instance.sendLangChangeEvent = true;
            GameManager.Instance.GotoMapScene(TrackChangeMapActionType.FreshScene);
		}
	}
	public void OnClose()
	{
		PopupPanelManager.Current.HideLanguageSettingComfirmBox(this);
	}
	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		_changeSceneAfterClosed = false;
	}
	public void OnSure()
	{
		_changeSceneAfterClosed = true;
		LangConfig.Current.CurLangCode = _popupPanelAnimInfo.data as string;
		OnClose();
		EventManager.ExecuteEvent(ON_SURE);
	}
}
