/*
 * Drives the on-screen counter and Spine animation for one element color in the juicer activity.
 * Init reads the juice config for elementColor and shows the held count, holding back the most
 * recently collected elements. PlayMakeJuiceAnim counts the displayed number down and starts a
 * chain of Spine completion handlers: the making animation, then the fly-away animation with a
 * timed "X{n}" label, then a refresh of the count and a one-shot onMakingJuiceAnimCompleted
 * callback. Init must run first, because every later method reads _userModel and _juiceConf.
 */
using QuabeRex;
using QuabeRex.Actions;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class JuicerActivityMainUIJuiceElement : MonoBehaviour
{
	public ElementColor elementColor;

	[SerializeField]
	private Text _elementCount;
	[SerializeField]
	private Text _elementRequired;
	[SerializeField]
	private Text _juicesCountMaken;
	[SerializeField]
	private SkeletonGraphic _spine;

	private JuicerActivityUserModel _userModel;
	private JuicerActivityConfig.JuicerJuiceConf _juiceConf;

	/// <summary>
	/// One-shot callback. OnJuiceFlyCompleted clears it before invoking it, so it runs at most once
	/// per assignment.
	/// </summary>
	public System.Action onMakingJuiceAnimCompleted;

	/// <summary>
	/// Upper cap for every number shown in _elementCount. Counts above it display as this value.
	/// </summary>
	private const int MAX_ELEMENTS_COUNT = 9999;
    
	/// <summary>
	/// Must run before any Play method, since they all depend on _juiceConf and _userModel.
	/// </summary>
	public void Init(JuicerActivityUserModel userModel)
	{
		_userModel = userModel;
		_juiceConf = JuicerActivityConfig.Current.GetJuiceConfByElementColor(elementColor);
		_elementRequired.text = _juiceConf.elementsRequired.ToString();
		_juicesCountMaken.gameObject.SetActive(false);
		_elementRequired.GetComponent<BoneFollowerGraphic>().enabled = true;
		_juicesCountMaken.GetComponent<BoneFollowerGraphic>().enabled = true;
		InitElementCount(true);
	}

	/// <summary>
	/// usedElements is added back to the model's current count to get the starting value, so the
	/// model is expected to be already reduced. Integer division drops leftovers: 25 used with 10
	/// required gives "X2". The count animation starts without a completion action because the
	/// making animation is started here directly.
	/// </summary>
	public void PlayMakeJuiceAnim(int usedElements)
	{
		int juicesCounMakenNum = usedElements / _juiceConf.elementsRequired;
		_juicesCountMaken.text = string.Format("X{0}", juicesCounMakenNum);
		int elementsCount = _userModel.elementsData[elementColor];
		PlayElementsCountChangeAnim(elementsCount + usedElements,
                                    elementsCount,
		                            false);
		PlayMakingJuiceAnim();
	}

	/// <summary>
	/// Both ends are capped before animating. When needMakingJuiceAnim is true, the making
	/// animation starts only after the count finishes changing.
	/// </summary>
	public void PlayElementsCountChangeAnim(int from, int to, bool needMakingJuiceAnim = false)
	{
		from = GetLimitedElementsCount(from);
		to = GetLimitedElementsCount(to);
		if(needMakingJuiceAnim)
		{
			_elementCount.GetComponent<CountingNumber>().ChangeTo(from, to, 1f, PlayMakingJuiceAnim);
		}
		else
		{
			_elementCount.GetComponent<CountingNumber>().ChangeTo(from, to, 1f, null);
		}
	}

	/// <summary>
	/// Shows the held count minus the elements last collected, so 30 held with 12 last collected
	/// displays 18. The idle animation is chosen from the real count of 30, not the displayed 18. A
	/// color missing from elementsData shows 0 and plays the looping empty animation.
	/// </summary>
	private void InitElementCount(bool init)
	{
		int changeTo = 0;
		int realElementCount = 0;
		if(_userModel.elementsData.ContainsKey(elementColor))
		{
			realElementCount = changeTo = _userModel.elementsData[elementColor];
            JuicerActivityController conctroller = ActivityManager.Instance.GetController(ActivityType.JuicerEvent, false) as JuicerActivityController;
			if (conctroller.lastCollectedElements != null
			    && conctroller.lastCollectedElements.ContainsKey(elementColor))
			{
				changeTo -= conctroller.lastCollectedElements[elementColor];
			}
		}
		changeTo = GetLimitedElementsCount(changeTo);
		_elementCount.text = changeTo.ToString();
		if(realElementCount >= _juiceConf.elementsRequired)
		{
			// init picks the still pose when first opening and the strike pose when refreshing
			// after juice is made.
			SpineUtil.PlayAnim(_spine, init ? "shuiguo_still" : "shuiguo_strike2", false);
		}
		else
		{
			SpineUtil.PlayAnim(_spine, "kong_still", true);
		}
	}

	private void PlayMakingJuiceAnim()
	{
		SpineUtil.PlayAnim(_spine, "zhazhi", false);
		SoundManager.Instance.PlayJuiceMakeProgressSound();
		// This handler fires on the first completion of any animation on this state and
		// unsubscribes itself in OnMakingJuiceAnimCompleted.
		_spine.AnimationState.Complete += OnMakingJuiceAnimCompleted;
	}

	private void OnMakingJuiceAnimCompleted(TrackEntry trackEntry)
	{
		_spine.AnimationState.Complete -= OnMakingJuiceAnimCompleted;
		SpineUtil.PlayAnim(_spine, "xiaoshi", false);
		SoundManager.Instance.PlayJuiceMakeFinishSound();
		_spine.AnimationState.Complete += OnJuiceFlyCompleted;
		// The "X{n}" label appears 0.5s into the fly-away animation and hides 1.3s later,
		// independent of the Spine completion.
		gameObject.RunActions(new MTDelayTime(0.5f), new MTCallFunc(() => {
			_juicesCountMaken.gameObject.SetActive(true);
		}), new MTDelayTime(1.3f), new MTCallFunc(() => {
            _juicesCountMaken.gameObject.SetActive(false);
        }));
	}

	private void OnJuiceFlyCompleted(TrackEntry trackEntry)
	{
		_spine.AnimationState.Complete -= OnJuiceFlyCompleted;
		InitElementCount(false);
		if(onMakingJuiceAnimCompleted != null)
		{
			// The field is cleared before the call, so the callback can assign a new one without
			// it being wiped.
			System.Action callback = onMakingJuiceAnimCompleted;
			onMakingJuiceAnimCompleted = null;
			callback();
		}
	}
	private void OnDestroy()
	{
		// Stops the counting animation and the pending delayed label actions so they don't run on
		// a destroyed object.
		_elementCount.GetComponent<CountingNumber>().Clear();
		gameObject.StopAllActions();
	}

	/// <summary>
	/// Only the upper bound is limited, so 12000 becomes 9999 and smaller values pass through
	/// unchanged.
	/// </summary>
	private int GetLimitedElementsCount(int elements)
	{
		return elements > MAX_ELEMENTS_COUNT ? MAX_ELEMENTS_COUNT : elements;
	}
}
