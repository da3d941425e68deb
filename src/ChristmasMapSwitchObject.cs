/*
 * A map switch whose first skin and collider are on only while the Christmas event has played its
 * first cutscene and isn't over. On another player's map, that player must also have the event's
 * unlock cutscene active. Visibility is re-evaluated on every Christmas state change, from Awake
 * to OnDestroy, and each time a skin is set.
 */
using UnityEngine;

public class ChristmasMapSwitchObject : MapSwitchObject {

	private Collider _collider;

	protected override void Awake()
	{
		base.Awake();
		QuabeRex.EventManager.RegisterEvent<ChristmasModel.State, ChristmasModel.State>("CHRISTMAS_STATE_CHANGED", UpdateActiveState);
		_collider = GetComponentInChildren<Collider>();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		QuabeRex.EventManager.UnregisterEvent<ChristmasModel.State, ChristmasModel.State>("CHRISTMAS_STATE_CHANGED", UpdateActiveState);
	}

	/// <summary>
	/// Both state arguments are ignored, because visibility is recomputed from the models, so
	/// callers can pass None. Nothing changes while no map is current.
	/// </summary>
	public void UpdateActiveState(ChristmasModel.State preState, ChristmasModel.State state)
	{
		if (MapManager.Current != null)
		{
			bool show = QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.IsFirstCutScenePlayedAndNotOver();

			if (show && !MapManager.Current.IsSelfMap())
			{
				show = false;
				UserModel mapUser = MapManager.Current.User;
				if (mapUser != null)
				{
					if (mapUser != null && QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.eventData != null)
					{
						show = mapUser.IsActive(QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.eventData.unlockCutsceneId);
					}
				}
			}
			
			GetSkin(0).gameObject.SetActive(show);
			if (_collider != null) { _collider.enabled = show; }			
		}
	}

	public override void SetSkin(int index)
	{
		// Any requested index is forced to 0, so the same skin is always used, and the visibility
		// rule is then applied to it.
		index = 0;
		base.SetSkin(index);
		UpdateActiveState(ChristmasModel.State.None, ChristmasModel.State.None);
	}
}
