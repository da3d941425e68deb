/*
 * Flies an energy heart from the Find Ducks entry icon to the panel centre and plays an intro.
 * After a tap, it flies the heart to the energy bar and closes. Completion callbacks chain the
 * steps: FlyIn, OnFlyInFinished, OnInAnimFinish, then on a tap FlyOut, OnFlyOutFinished and a
 * delayed close. The continue text acts as the gate that lets a tap through.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Actions;
using Spine.Unity;

public class FindDucksActivityMapEnergyUI : PopupPanel
{
	public SkeletonGraphic skeleton;
	public UIBoxOverlayInfo mask;
	public GameObject continueText;
	public GameObject trail;
	public Text heartTime;
    protected override void Awake()
	{
		base.Awake();
		mask.BoxOverlayClick = OnMaskClicked;
	}
    protected override void OnShowEffectStart()
	{
        base.OnShowEffectStart();
		continueText.SetActive(false);
		skeleton.enabled = true;
		heartTime.text = FindDucksActivityController.ENEGY_AWARD_ITEM.numToString();
		FlyIn();
	}
	void FlyIn()
	{
		skeleton.AnimationState.SetAnimation(0, "fly",false);
		Canvas uiRoot = HopEnvController.Current.uiRoot;

		Transform icon = FindDucksActivityEntry.Instance.transform;

		// The icon's world position is converted to screen space and then into this panel's local
		// space, so both curves work in panel coordinates.
		Vector2 objScreenPos = uiRoot.worldCamera.WorldToScreenPoint(icon.position);

		RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform as RectTransform,objScreenPos,
		uiRoot.worldCamera,out objScreenPos);
		// Offset from the icon. For example, a local point of (-300, 400) starts at (-250, 330),
		// and the curve travels (250, -330) to reach the centre at zero.
		objScreenPos.x += 50;
		objScreenPos.y -= 70;
		skeleton.transform.localPosition = objScreenPos;

		Vector2 targetPos = Vector2.zero;
		CurveTemplate temp = AssetUtility.CreateCurveTemplate("Heart_fuhuo_FlyCurve3");
		temp.target = skeleton.transform;
		temp.info.distanceX = targetPos.x - objScreenPos.x;
		temp.info.distanceY = targetPos.y - objScreenPos.y;
		temp.info.duration = 1.0f;
		temp.endCallBack += OnFlyInFinished;
		temp.isExecute = true;
		
		trail.SetActive(true);
	}
	
	void OnFlyInFinished()
	{
		trail.SetActive(false);
		// Snapped to the centre so the following animations play exactly there.
		skeleton.transform.localPosition = Vector3.zero;
		skeleton.AnimationState.SetAnimation(0, "in", false);
		// The handler removes itself on the first completion, so it runs once, for the "in"
		// animation.
		skeleton.AnimationState.Complete += OnInAnimFinish;

        heartTime.gameObject .RunAction(new QuabeRex.Actions.MTFadeIn(0.3f));
	}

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
	    // The text is active only after the intro finishes and is hidden right after a tap, so
	    // early or repeated taps do nothing.
	    if (continueText.activeInHierarchy)
	    {
	        FlyOut();
	        continueText.SetActive(false);
	    }
	}
	
	void FlyOut()
	{
		skeleton.AnimationState.SetAnimation(0, "fly",false);
		Transform icon = UserInfo.Current.energyPropertyView.icon;
		Canvas uiRoot = HopEnvController.Current.uiRoot;
		Vector2 objScreenPos = uiRoot.worldCamera.WorldToScreenPoint(icon.position);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform as RectTransform,objScreenPos,
		uiRoot.worldCamera,out objScreenPos);
		CurveTemplate temp = AssetUtility.CreateCurveTemplate("Heart_fuhuo_FlyCurve2");
		temp.target = skeleton.transform;
		// Measured from the current centred position to the energy icon, both in panel space.
		temp.info.distanceX = objScreenPos.x - skeleton.transform.localPosition.x;
		temp.info.distanceY = objScreenPos.y - skeleton.transform.localPosition.y;
		temp.info.duration = 1.0f;
		temp.endCallBack += OnFlyOutFinished;
		temp.isExecute = true;
		
		trail.SetActive(true);
        heartTime.gameObject.RunAction(new QuabeRex.Actions.MTFadeOut(0.3f));
	}
	void OnFlyOutFinished()
	{
		skeleton.enabled = false;

		Singleton<ActivityManager>.Instance.GetController<FindDucksActivityController>(ActivityType.DailyEvent_Ducks).ClearDelayInfos();
		// Invoke finds the method by its name string, so renaming OnArrivedFinished stops the
		// delayed close.
		Invoke("OnArrivedFinished", 0.5f);
	}

    private void OnArrivedFinished()
    {
		trail.SetActive(false);
		ClosePanel();
	}

    public void ClosePanel()
    {
		PopupPanelManager.Current.HideFindDucksActivityMapEnegyUI(this);
	}
}
