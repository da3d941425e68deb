/*
 * A map decoration shown only while the Christmas event has played its first cutscene and isn't
 * over. On another player's map, it is shown only if that player has the event's unlock cutscene
 * active. Visibility is applied by choosing skin 0 or -1 and toggling the collider, on each
 * Christmas state change and when the skin is recovered. Clicking a visible one plays its click
 * animation once.
 */
using UnityEngine;
using Spine.Unity;

public class MapChristmasObj : MapEnviromentObject {

    public SkeletonAnimation animation;

    private Collider _collider;

    public override void RecoverSkin()
    {
        // Recovering the skin recomputes visibility instead of restoring a stored skin, so the
        // Christmas rule keeps deciding what shows.
        UpdateActiveState(ChristmasModel.State.None, ChristmasModel.State.None);
    }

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

    public override void OnClick()
    {
        // No click animation plays when the Spine object is missing or inactive in the hierarchy.
        if (animation == null || animation.gameObject.activeInHierarchy == false) {
            return;
        }
        animation.loop = false;
        // Looping is turned off and the animation is set on track 0 without looping, so it plays
        // once per click.
        animation.AnimationState.SetAnimation(0, "click", false);
    }

    public void UpdateActiveState(ChristmasModel.State preState, ChristmasModel.State state)
    {
        if (MapManager.Current != null)
        {
            bool show = QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.IsFirstCutScenePlayedAndNotOver();

            if (show && !MapManager.Current.IsSelfMap()) {
                show = false;
                UserModel mapUser = MapManager.Current.User;
                if (mapUser != null)
                {
                    if (mapUser != null && QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.eventData != null) {
                        show = mapUser.IsActive(QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.eventData.unlockCutsceneId);
                    }
                }
            }

            // When hidden, the object takes skin -1 and its collider is disabled; when shown, it
            // takes skin 0.
            SetSkin(show ? 0 : -1);
            if (_collider != null)
            {
                _collider.enabled = show;
            }
        }
    }
}
