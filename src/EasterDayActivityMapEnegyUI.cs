/*
 * Animates the Easter energy reward on the map. The skeleton starts near the Easter map entry and
 * flies to the panel's centre, where it plays its intro. It then waits for a tap on the mask,
 * flies to the energy icon, clears the delayed energy values and closes. Each step is chained
 * through curve end callbacks, a Spine Complete event and a timed Invoke.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using QuabeRex.Actions;

public class EasterDayActivityMapEnegyUI : PopupPanel {

	public SkeletonGraphic skeleton;
	public UIBoxOverlayInfo mask;
	public GameObject continueText;
	public GameObject trail;
	public Text heartTime;

	protected override void Awake()
	{
		base.Awake();
	    // Taps on the overlay mask drive the fly-out step.
	    mask.BoxOverlayClick = OnMaskClicked;
		heartTime.text = EasterDayActivityController.ENEGY_AWARD_ITEM.numToString();
	}

	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
		continueText.SetActive(false);
		// Re-enabled here because OnFlyOutFinished disables it at the end of a previous run.
		skeleton.enabled = true;
		FlyIn();
	}

	void FlyIn()
	{
		skeleton.AnimationState.SetAnimation(0, "fly", false);

		var parentCanvas = HopEnvController.Current.uiRoot;
		var worldPos = EasterDayActivityEntry.Instance.transform;
		// The entry's world position goes to screen space and then to this panel's local space. It
		// is then nudged by +50 in x and -70 in y to give the start point.
		Vector2 screenPos = parentCanvas.worldCamera.WorldToScreenPoint(worldPos.position);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform as RectTransform, screenPos, parentCanvas.worldCamera, out screenPos);
		screenPos.x += 50;
        screenPos.y -= 70;
		skeleton.transform.localPosition = screenPos;

		// The target is the panel's local origin, so the distance is the negated start point, e.g.
		// a start of (200, -100) gives (-200, 100).
		Vector2 worldSpaceElternPos = new Vector2(0, 0);
		var flyToHeart = AssetUtility.CreateCurveTemplate("Heart_fuhuo_FlyCurve3");
		flyToHeart.target = skeleton.transform;
		flyToHeart.info.distanceX = worldSpaceElternPos.x - screenPos.x;
		flyToHeart.info.distanceY = worldSpaceElternPos.y - screenPos.y;
		flyToHeart.info.duration = 1f;
		flyToHeart.endCallBack += OnFlyInFinished;

		// 立即执行
		flyToHeart.isExecute = true;
		trail.SetActive(true);
	}

	void OnFlyInFinished()
	{
		trail.SetActive(false);
		skeleton.transform.localPosition = Vector3.zero;
		skeleton.AnimationState.SetAnimation(0, "in", false);
		// The handler unsubscribes itself, so the intro completion is handled once.
		skeleton.AnimationState.Complete += OnInAnimFinish;
		heartTime.gameObject.RunAction(new MTFadeIn(0.3f));
	}

	/// <summary>
	/// No popup show or hide effect is used; the fly animations provide the motion.
	/// </summary>
	protected override PopupEffectType GetEffectTypeByWayType(PopupPanelWayType showType)
    {
        return PopupEffectType.NONE;
    }

	void OnInAnimFinish(Spine.TrackEntry trackEntry)
	{
		skeleton.AnimationState.Complete -= OnInAnimFinish;
		skeleton.AnimationState.SetAnimation(0, "still", true);
		continueText.SetActive(true);
	}

	void OnMaskClicked()
	{
		// The active continue text gates taps. Taps before the intro ends are ignored, and hiding
		// the text right after FlyOut blocks a second fly-out.
		if (continueText.activeInHierarchy)
		{
			FlyOut();
			continueText.SetActive(false);
		}
	}

	void FlyOut()
	{
		skeleton.AnimationState.SetAnimation(0, "fly", false);

		var icon = UserInfo.Current.energyPropertyView.icon;
		var parentCanvas = HopEnvController.Current.uiRoot;
		// The energy icon is mapped into this panel's local space the same way as the start point.
		Vector2 worldSpaceElternPos = parentCanvas.worldCamera.WorldToScreenPoint(icon.position);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform as RectTransform, worldSpaceElternPos, parentCanvas.worldCamera, out worldSpaceElternPos);
		var flyToHeart = AssetUtility.CreateCurveTemplate("Heart_fuhuo_FlyCurve2");
		flyToHeart.target = skeleton.transform;
		flyToHeart.info.distanceX = worldSpaceElternPos.x - skeleton.transform.localPosition.x;
		flyToHeart.info.distanceY = worldSpaceElternPos.y - skeleton.transform.localPosition.y;
		flyToHeart.info.duration = 1f;
		flyToHeart.endCallBack += OnFlyOutFinished;

		// 立即执行
		flyToHeart.isExecute = true;
		trail.SetActive(true);
		heartTime.gameObject.RunAction(new MTFadeOut(0.3f));
	}

	void OnFlyOutFinished()
	{
		skeleton.enabled = false;
		UserInfo.Current.energyPropertyView.ClearDelayValues();
		var controller = QuabeRex.Singleton<ActivityManager>.Instance.GetController(ActivityType.EasterDay, false) as EasterDayActivityController;
        // Clears the controller's delayed energy entry after the view's delayed values have been
        // cleared.
        controller.delayInfoEnergy = null;
        // Called by method name, so renaming OnArrivedFinished makes this call find nothing.
        Invoke("OnArrivedFinished", 0.5f);
	}

	void OnArrivedFinished()
    {
        trail.SetActive(false);
        ClosePanel();
    }

	public void ClosePanel()
	{
		PopupPanelManager.Current.HideEasterDayMapEnegyUI(this);
	}
}
