/*
 * Displays one NPC juice order card and runs its completion sequence as a small state machine.
 * Init fills the portrait, the juice slots and the diamond total from the NPC data and config.
 * PlayOrderCompletedAnim stores a callback and calls CheckAnimStatus, which branches on
 * animStatus. Each animation's completion handler calls CheckAnimStatus again to advance: shining,
 * then special or normal reward (or expired), then fade-out, then the stored callback.
 * PlayJuiceMakenAnim separately ticks the juices listed for this order in the activity
 * controller's makeJuiceData, and Update keeps the special countdown label in step with npcData.
 */
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class JuicerActivityMainUINpcOrder : MonoBehaviour 
{
	/// <summary>
	/// Steps of the card's animation sequence. CheckAnimStatus uses the current value to decide the
	/// next animation.
	/// </summary>
	public enum AnimStatus
	{
		None,
		JuicesMakenTick,
		OrderCompletedShining,
		SpecialRewardAnim,
		NormalRewardAnim,
		SpecialExpiredAnim,
		PlayingDisappearAnim,
		DisappearAnimCompleted,
		PlayingAppearAnim,
		AppearAnimCompleted
	}
    
	public AnimStatus animStatus = AnimStatus.None;

	public JuicerActivityUserModel.JuiceNpc npcData;

	[SerializeField]
	private GameObject _specialObjects;
	[SerializeField]
	private GameObject _specialBg;
	[SerializeField]
	private GameObject _normalBg;
	[SerializeField]
	private SkeletonGraphic _spineCompleted;
	[SerializeField]
	private GameObject _specialCountDown;
	[SerializeField]
	private Text _goldLabel;
	[SerializeField]
	private FlyProp _flyProp;
	[SerializeField]
	private Image _goldIcon;
	[SerializeField]
	private Text _timeLabel;
	[SerializeField]
	private Image _specialTimeupTip;
	[SerializeField]
	private Image _headIcon;

	[SerializeField]
	private JuicerActivityMainUIOrderJuice[] _juices;

	private JuicerActivityConfig.JuicerNpcConf _npcConf;

	/// <summary>
	/// One-shot callbacks. Each is cleared before it is invoked so it runs at most once.
	/// </summary>
	private Action _juiceTickAnimCompleteAction;
	private Action<JuicerActivityMainUINpcOrder> _completedAction;
    
	/// <summary>
	/// Sum of Diamond rewards for this order. Init fills it, and PlayNormalRewardAnim flies it as
	/// the reward amount.
	/// </summary>
	private int _goldNum;

	/// <summary>
	/// Whole seconds currently shown on _timeLabel. Update compares against it so the label is only
	/// rewritten when the value changes.
	/// </summary>
	private int _specialLeftTime;

	public void Init(JuicerActivityUserModel.JuiceNpc npcdata)
	{
		npcData = npcdata;
		RefreshSpecialUI(npcdata.IsSpecialNpc());
		SpineUtil.PlayAnim(_spineCompleted, "still_0", true);
    
		_npcConf = JuicerActivityConfig.Current.GetNpcConfByNpcID(npcdata.npcID);
		Sprite npcSprite = AssetBundleManager.Instance.LoadAsset<Sprite>(_npcConf.npcPortrait);
		if (npcSprite != null)
		{
			_headIcon.sprite = npcSprite;
			_headIcon.SetNativeSize();
		}
    
		// Slots beyond the order's juice count are hidden: with 3 slots and 2 juices, slot 2 is
		// deactivated.
		for(int i = 0; i < _juices.Length; i++)
		{
			if(i < npcdata.juices.Count)
			{
				_juices[i].Init(npcdata.juices[i]);
				_juices[i].gameObject.SetActive(true);
			}
			else
			{
				_juices[i].gameObject.SetActive(false);
			}
		}
    
		_goldNum = 0;
		// The reward list depends on both the NPC ID and the number of juices. Only Diamond items
		// count: Diamond 20, Diamond 5 and one other item give 25.
		List<SystemAwardItem> npcJuiceRewards = JuicerActivityConfig.Current.GetNpcJuiceReward(npcdata.npcID, npcdata.juices.Count);
		foreach(var item in npcJuiceRewards)
		{
			if (item.type != SysteItemType.Diamond)
			{
				continue;
			}
			_goldNum += item.num;
		}
		_goldLabel.text = _goldNum.ToString();
	}

	private void RefreshSpecialUI(bool special)
	{
		// Clears the breathe action that PlaySpecialExpiredAnim assigns.
		_specialCountDown.GetComponent<UIElementEffect>().breatheAction = null;
		_specialObjects.gameObject.SetActive(special);
		_specialBg.SetActive(special);
		_normalBg.SetActive(!special);
		if (special)
		{
			_specialTimeupTip.gameObject.SetActive(false);
			UpdateSpecialTime();
		}
	}

	private void UpdateSpecialTime()
	{
		// Rounds up, so 12.3 seconds left shows 13. A negative value or an expired NPC shows 0.
		_specialLeftTime = (int)Math.Ceiling(npcData.specialLeftTime);
		if (_specialLeftTime < 0 || npcData.IsSpecialNpcExpired())
		{
			_specialLeftTime = 0;
		}
		_timeLabel.text = StringUtil.FormatTime(_specialLeftTime);
	}

	public void PlayJuiceMakenAnim(Action completeAction)
	{
		_juiceTickAnimCompleteAction = completeAction;
		PlayJuicesMakenTickAnim();
	}

	/// <summary>
	/// Stores the callback, then starts or resumes the sequence from the current animStatus.
	/// </summary>
	public void PlayOrderCompletedAnim(Action<JuicerActivityMainUINpcOrder> completeAction)
	{
		_completedAction = completeAction;
		CheckAnimStatus();
	}

	private void CheckAnimStatus()
	{
		switch (animStatus)
		{
			// An order that isn't complete skips all animations and reports back at once.
			case AnimStatus.None:
				if(npcData.IsCompleted())
				{
					PlayOrderCompletedShiningAnim();
				}
				else if(_completedAction != null)
				{
					animStatus = AnimStatus.None;
					var tmpAction = _completedAction;
					_completedAction = null;
					tmpAction(this);
				}
				break;

			case AnimStatus.OrderCompletedShining:
				if(npcData.IsSpecialNpc())
				{
					if(npcData.IsSpecialNpcExpired())
					{
						PlaySpecialExpiredAnim();
					}
					else
					{
						PlaySpecialRewardAnim();
					}
				}
				else
				{
					PlayNormalRewardAnim();
				}
				break;

			// PlaySpecialRewardAnim opens the gift view and returns without advancing. The next
			// CheckAnimStatus call moves from here to the normal reward.
			case AnimStatus.SpecialRewardAnim:
				PlayNormalRewardAnim();
				break;

			case AnimStatus.NormalRewardAnim:
			case AnimStatus.SpecialExpiredAnim:
				PlayDisappearAnim();
				break;
            
			case AnimStatus.DisappearAnimCompleted:
				if(_completedAction != null)
				{
					var tmpAction = _completedAction;
					_completedAction = null;
					tmpAction(this);
				}
				break;
		}
	}

	/// <summary>
	/// The order's position in npcOrders selects the matching entry in the parallel
	/// makenJuiceIndexList. Only the first ticked juice carries the completion callback, so it runs
	/// once per call rather than once per juice. If the order isn't found or has no index entry,
	/// the callback never runs.
	/// </summary>
	private void PlayJuicesMakenTickAnim()
	{
		animStatus = AnimStatus.None;
		JuicerActivityController controller = ActivityManager.Instance.GetController(ActivityType.JuicerEvent, false) as JuicerActivityController;
		for(int i = 0; i < controller.makeJuiceData.npcOrders.Count; i++)
		{
			if(controller.makeJuiceData.npcOrders[i].orderID == npcData.orderID)
			{
				if(i < controller.makeJuiceData.makenJuiceIndexList.Count)
				{
					List<int> juiceIndexList = controller.makeJuiceData.makenJuiceIndexList[i];
					for(int j = 0; j < juiceIndexList.Count; j++)
					{
						int juiceIndex = juiceIndexList[j];
                        _juices[juiceIndex].PlayTickAnim(j == 0 ? (Action)OnJuicesMakenTickAnimCompleted : null);
					}
				}
				break;
			}
		}
	}

	private void OnJuicesMakenTickAnimCompleted()
	{
		if(_juiceTickAnimCompleteAction != null)
		{
			animStatus = AnimStatus.None;
			var tmpAction = _juiceTickAnimCompleteAction;
			_juiceTickAnimCompleteAction = null;
			tmpAction();
		}
	}

	private void PlayOrderCompletedAnim()
	{
		animStatus = AnimStatus.JuicesMakenTick;
		JuicerActivityController controller = ActivityManager.Instance.GetController(ActivityType.JuicerEvent, false) as JuicerActivityController;
		for (int i = 0; i < controller.makeJuiceData.npcOrders.Count; i++)
		{
			if (controller.makeJuiceData.npcOrders[i].orderID == npcData.orderID)
			{
				if(controller.makeJuiceData.makenJuiceIndexList.Count == 0)
				{
					controller.makeJuiceData.npcOrders.RemoveAt(i);
					CheckAnimStatus();
					break;
				}
				
				if (i < controller.makeJuiceData.makenJuiceIndexList.Count)
				{
					List<int> juiceIndexList = controller.makeJuiceData.makenJuiceIndexList[i];
					for (int j = 0; j < juiceIndexList.Count; j++)
					{
						int juiceIndex = juiceIndexList[j];
                        _juices[juiceIndex].PlayTickAnim(j == 0 ? (Action)CheckAnimStatus : null);
					}
				}
				controller.makeJuiceData.npcOrders.RemoveAt(i);
				controller.makeJuiceData.makenJuiceIndexList.RemoveAt(i);
				break;
			}
		}
	}

	private void PlayOrderCompletedShiningAnim()
	{
		animStatus = AnimStatus.OrderCompletedShining;
		SpineUtil.PlayAnim(_spineCompleted, "strike", false);
		_spineCompleted.AnimationState.Complete += OnOrderCompletedSpineAnimCompleted;
	}

	/// <summary>
	/// The filter on "strike" ignores completions of the looping still animation, which raise the
	/// same event.
	/// </summary>
	private void OnOrderCompletedSpineAnimCompleted(TrackEntry trackEntry)
	{
		if(trackEntry.animation.name.Contains("strike"))
		{
			_spineCompleted.AnimationState.Complete -= OnOrderCompletedSpineAnimCompleted;
			SpineUtil.PlayAnim(_spineCompleted, "still_0", true);
			CheckAnimStatus();
		}
	}

	/// <summary>
	/// New-guide orders index newGuideOrders by orderID. When that entry has special rewards, they
	/// replace the NPC's rewards and the ID is offset, so orderID 2 is sent as 1002.
	/// </summary>
	private void PlaySpecialRewardAnim()
	{
		animStatus = AnimStatus.SpecialRewardAnim;
		JuicerActivityController controller = ActivityManager.Instance.GetController(ActivityType.JuicerEvent, false) as JuicerActivityController;
		var rewards = _npcConf.specialRewards;
		int orderId = npcData.orderID;
		if (npcData.isNewGuide && npcData.orderID < JuicerActivityConfig.Current.globalConfig.newGuideOrders.Count)
		{
			var newGuideOrderData = JuicerActivityConfig.Current.globalConfig.newGuideOrders[npcData.orderID];
			if (newGuideOrderData.specialRewards.Count > 0)
			{
				rewards = newGuideOrderData.specialRewards;
				orderId += 1000; //为了和正常在线的npk区分开
			}
		}
		controller.ShowOpenGiftView(orderId, rewards);
		controller.juicerProcessingState = JuicerActivityController.JuicerProcessingState.SendingSpecialOrderReward;
	}

	/// <summary>
	/// Shows a flying diamond item worth _goldNum and removes the controller's delay info for this
	/// order before the fly starts.
	/// </summary>
	private void PlayNormalRewardAnim()
	{
		animStatus = AnimStatus.NormalRewardAnim;
		_flyProp.gameObject.SetActive(true);
		_flyProp.item = new SystemAwardItem(SysteItemType.Diamond, 0, _goldNum);
        var controller = ActivityManager.Instance.GetController(ActivityType.JuicerEvent, false) as JuicerActivityController;
        controller.RemoveDelayInfo(this.npcData.orderID, true);
		_flyProp.Fly(null, OnNormalRewardAnimCompleted);
	}

	private void OnNormalRewardAnimCompleted()
	{
		_flyProp.gameObject.SetActive(false);
		CheckAnimStatus();
	}

	/// <summary>
	/// Shows the time-up tip and a breathe effect, then advances after 0.3s.
	/// </summary>
	private void PlaySpecialExpiredAnim()
	{
		animStatus = AnimStatus.SpecialExpiredAnim;
		_specialTimeupTip.gameObject.SetActive(true);
		UIElementEffect uiElementEffect = _specialCountDown.GetComponent<UIElementEffect>();
		uiElementEffect.breatheAction = _specialCountDown.GetComponent<UIElementEffectCurveTemplateAction>();
		uiElementEffect.ShowBreathe();

		_specialCountDown.RunActions(new MTDelayTime(0.3f), new MTCallFunc(OnSpecialExpiredAnimCompleted));
	}

	private void OnSpecialExpiredAnimCompleted()
	{
		_specialCountDown.GetComponent<UIElementEffect>().breatheAction = null;
		CheckAnimStatus();
	}

	/// <summary>
	/// Fades the whole card out over 0.3s, then sets DisappearAnimCompleted so CheckAnimStatus
	/// fires the stored callback.
	/// </summary>
	private void PlayDisappearAnim()
	{
		animStatus = AnimStatus.PlayingDisappearAnim;
		gameObject.RunActions(new MTFadeOut(0.3f), new MTCallFunc(OnDisappearAnimCompleted));
	}

	private void OnDisappearAnimCompleted()
	{
		animStatus = AnimStatus.DisappearAnimCompleted;
		CheckAnimStatus();
	}

	/// <summary>
	/// Runs the two supplied actions in sequence, then completion. The appear sound plays only for
	/// special NPCs.
	/// </summary>
	public void PlayAppearAnim(MTFiniteTimeAction action1, MTFiniteTimeAction action2, Action<JuicerActivityMainUINpcOrder> onCompleted)
	{
		animStatus = AnimStatus.PlayingAppearAnim;
		_completedAction = onCompleted;
		gameObject.RunActions(action1, action2, new MTCallFunc(OnAppearAnimCompleted));
		if (npcData.IsSpecialNpc())
		{
			SoundManager.Instance.PlayJuiceOrderAppearSound();
		}
	}

	private void OnAppearAnimCompleted()
	{
		animStatus = AnimStatus.AppearAnimCompleted;
        animStatus = AnimStatus.None;
        if (_completedAction != null)
        {
            _completedAction(this);
			_completedAction = null;
        }
	}

	/// <summary>
	/// Refreshes the label when an expired NPC still shows a nonzero time, or when an unfinished
	/// order's rounded-up seconds differ from the shown value.
	/// </summary>
	private void Update()
	{
		if(npcData == null)
		{
			return;
		}
        
		if(npcData.IsSpecialNpc())
		{
			if(npcData.IsSpecialNpcExpired() && _specialLeftTime != 0
			   || (!npcData.IsCompleted() && _specialLeftTime != (int)Math.Ceiling(npcData.specialLeftTime)))
			{
				UpdateSpecialTime();
			}
		}
	}

	/// <summary>
	/// Stops the delayed actions on both objects so their callbacks don't run after destruction.
	/// </summary>
	private void OnDestroy()
	{
		_specialCountDown.StopAllActions();
		gameObject.StopAllActions();
	}
}
