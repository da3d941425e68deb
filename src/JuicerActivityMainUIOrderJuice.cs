/*
 * Controls one juice slot in an order card. Init sets the tick pose from isMaken and picks the
 * juice skin by color. PlayTickAnim chains the tick strike animation, then the juice strike
 * animation, then a one-shot callback, with each step started from the previous one's Spine
 * completion handler.
 */
using UnityEngine;
using Spine;
using QuabeRex;
using Spine.Unity;

public class JuicerActivityMainUIOrderJuice : MonoBehaviour 
{
	[SerializeField]
	private SkeletonGraphic _tickMaken;

	[SerializeField]
	private SkeletonGraphic _juice;

	public ElementColor juiceColor;

	private System.Action _onAnimCompleted;



	public void Init(JuicerActivityUserModel.JuiceStatus juiceStatus)
	{
		if(juiceStatus.isMaken)
		{
			SpineUtil.PlayAnim(_tickMaken, "still_1", true);
		}
		else
		{
			SpineUtil.PlayAnim(_tickMaken, "still_0", true);
		}
		SpineUtil.PlayAnim(_juice, "still", true);

		juiceColor = juiceStatus.juiceColor;
		string skin = GetJuiceSkinByColor(juiceColor);
		SpineUtil.SetSkin(_juice, skin);
	}
    
	/// <summary>
	/// Red, Yellow and Green map to skins "1", "2" and "3". Any other color logs an error and
	/// returns an empty name.
	/// </summary>
	private string GetJuiceSkinByColor(ElementColor color)
	{
		switch (color)
		{
			case ElementColor.Red:
				return "1";
			case ElementColor.Yellow:
				return "2";
			case ElementColor.Green:
				return "3";
		}
        
		MTDebug.LogError("unexpected element color: " + color);
		return string.Empty;
	}

	/// <summary>
	/// A null callback is allowed. The order card passes one only for the first ticked juice.
	/// </summary>
	public void PlayTickAnim(System.Action onAnimCompleted)
	{
		_onAnimCompleted = onAnimCompleted;
		SpineUtil.PlayAnim(_tickMaken, "strike", false);
		_tickMaken.AnimationState.Complete += OnTickAnimCompleted;
	}

	/// <summary>
	/// The name filter skips completions from looping still animations. The tick is left in the
	/// checked pose before the juice animation starts.
	/// </summary>
	private void OnTickAnimCompleted(TrackEntry trackEntry)
	{
		if(trackEntry.animation.Name.Contains("strike"))
		{
			_tickMaken.AnimationState.Complete -= OnTickAnimCompleted;
			SpineUtil.PlayAnim(_tickMaken, "still_1", true);
			SpineUtil.PlayAnim(_juice, "strike", false);
			_juice.AnimationState.Complete += OnJuiceAnimCompleted;
		}
	}

	private void OnJuiceAnimCompleted(TrackEntry trackEntry)
	{
		if(trackEntry.animation.Name.Contains("strike"))
		{
			_juice.AnimationState.Complete -= OnJuiceAnimCompleted;
			SpineUtil.PlayAnim(_juice, "still", true);
			if(_onAnimCompleted != null)
			{
				// Cleared before the call so the callback can start another tick without losing
				// its new callback.
				System.Action tmpAction = _onAnimCompleted;
				_onAnimCompleted = null;
				tmpAction();
			}
		}
	}
}
