/*
 * Shows the player's Christmas cash and plays an arrival effect when delayed rewards land. Awake
 * hooks the base class's delay callbacks and the CHRISTMAS_CASH_CHANGED event, and OnDestroy
 * unhooks them. The number shown leaves out amounts still pending, and Update brings back the
 * static icon when the Spine animation time runs out.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;
using DG.Tweening;
using Spine.Unity;

public class ChristmasGoldPropertyView : PropertyView<int> 
{
	public Text text;
	public Transform icon;
	SkeletonGraphic _iconAnim;
	float _animationOverRemainTime = 0.0f;
	
	[SerializeField]
	private GameObject _iconUI = null;
	
	private void Awake()
	{
		// Each finished delay plays the arrival animation and particle, and each delay change
		// redraws the number.
		onDelayComplete += PlayArrivedAni;
		onDelayInfoChanged += UpdateView;
		_iconAnim = icon.GetComponent<SkeletonGraphic>();
		EventManager.RegisterEvent("CHRISTMAS_CASH_CHANGED", OnInfoChanged);
		_iconUI.SetActive(true);
		_iconAnim.gameObject.SetActive(false);
	}

	private void OnDestroy()
	{
		onDelayComplete -= PlayArrivedAni;
		onDelayInfoChanged -= UpdateView;
		EventManager.UnregisterEvent("CHRISTMAS_CASH_CHANGED", OnInfoChanged);
	}
	
	public void PlayArrivedAni()
	{
		if (_iconAnim != null)
		{
			_iconAnim.gameObject.SetActive(true);
			// With no animation state, the Spine object is hidden again and the static icon stays
			// visible.
			if (_iconAnim.AnimationState == null)
			{
				_iconAnim.gameObject.SetActive(false);
			}
			else
			{
				_iconUI.SetActive(false);
				_iconAnim.AnimationState.SetAnimation(0, "star_arrived", false);
				// Update counts this down and then swaps back to the static icon.
				_animationOverRemainTime = 0.667f;
			}
		}
		
		var goldArrivedObj = AssetUtility.InstantiatePrefab("Effects/Particle/Gold/Gold_arrived");
		if (goldArrivedObj == null) return;
		goldArrivedObj.transform.position = icon.position;
		AssetUtility.PoolDestroy(goldArrivedObj);
	}
	
	public void OnInfoChanged()
	{
		UpdateView();
	}
	
	public void UpdateView()
	{
		UserModel userModel = GameManager.Instance.User;
		if (userModel == null)
			return;
		// 不播放动效的时候,直接显示最终数值,播放动效的时候,显示动效前的数值
		int cashValue = userModel.christmasModel.Cash;
		// For example, cash of 500 with one unchecked delay of 100 shows 400 until that delay
		// passes its check.
		foreach (PropertyViewDelayInfo<int> info in DelayInfo)
		{
			if (info.Check() == false)
			{
				// 累积需要的金钱数值
				cashValue -= info.Value;
			}
		}

		text.text = StringUtil.FormatNum(cashValue, 6);
	}
	
	protected override void Update()
	{
		base.Update();

		if (_animationOverRemainTime > 0.0f)
		{
			_animationOverRemainTime -= Time.deltaTime;
			if (_animationOverRemainTime <= 0.0f)
			{
				_iconUI.SetActive(true);
				_iconAnim.gameObject.SetActive(false);
			}
		}
	}

}
