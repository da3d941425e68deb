/*
 * Drives a filled UI bar either instantly or through a timed tween, and moves a separate fill
 * image to the bar's leading edge. Both setters reset the tween state first. LateUpdate advances
 * an active tween with unscaled time, so it keeps running while the game is paused by time scale,
 * and then calls CalculateImage every frame. Awake forces the filled image type and caches the bar
 * width that CalculateImage uses to place the edge image.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScaleProgressBar : MonoBehaviour
{
	public Image mainImage;
	public Image fillImage;
	private float _width;

	private float _tweenTotalTime = 0;
	private float _tweenTime = 0;
	private float _tweenDelayTime = 0;
	private bool _canTween = false;
	private System.Action _tweenOverDone = null;
	private float _tweenBeginFillAmount = 0;
	private float _tweenTargetFillAmount = 0;

	[HideInInspector]
	public AnimationCurve _curves = new AnimationCurve (new Keyframe (0, 0), new Keyframe (1, 1));

	public void SetNoAnimProgress (float fillAmountValue)
	{
		ResetTweenParams ();
		mainImage.fillAmount = fillAmountValue;
		CalculateImage ();
	}

	public void SetAnimProgress (float targetFillAmountValue, float totalTimeValue, float delayTimeValue, System.Action tweenOverFunc = null)
	{
		ResetTweenParams ();
		_tweenTotalTime = totalTimeValue;
		_tweenTime = 0;
		_tweenDelayTime = delayTimeValue;
		if (tweenOverFunc != null) {
			_tweenOverDone = tweenOverFunc;
		}
		_tweenBeginFillAmount = mainImage.fillAmount;
		_tweenTargetFillAmount = targetFillAmountValue;
		_canTween = true;
	}

	void Awake ()
	{
		mainImage.type = Image.Type.Filled;
		_width = mainImage.GetComponent <RectTransform> ().sizeDelta.x;
	}

	void LateUpdate ()
	{
		if (_canTween)
		{
			if (_tweenDelayTime > 0) {
				_tweenDelayTime -= Time.unscaledDeltaTime;
			} else {
				_tweenTime += Time.unscaledDeltaTime;
				// The curve maps elapsed time to progress, capped at 1. With the default linear
				// curve, 0.5 s into a 2 s tween gives 0.25.
				float seg = Mathf.Min (1, _curves.Evaluate (_tweenTime / _tweenTotalTime));
				// The tween scales the target instead of interpolating from the start value, so
				// the bar holds at the start until target*seg passes it. For example, with start
				// 0.4 and target 0.8, it holds until seg exceeds 0.5.
				if (_tweenTargetFillAmount * seg <= _tweenBeginFillAmount) {
					mainImage.fillAmount = _tweenBeginFillAmount;
				} else {
					mainImage.fillAmount = _tweenTargetFillAmount * seg;
				}
				// A target below the starting fill meets this test on the first active frame, so
				// the bar snaps to the target. With a callback, only _canTween is cleared; without
				// one, all tween state is reset.
				if (mainImage.fillAmount >= _tweenTargetFillAmount) {
					mainImage.fillAmount = _tweenTargetFillAmount;
					if (_tweenOverDone != null) {
						_canTween = false;
						_tweenOverDone ();
					} else {
						ResetTweenParams ();
					}
				}
			}
		}
		CalculateImage ();
	}

	void ResetTweenParams ()
	{
		_tweenTotalTime = 0;
		_tweenTime = 0;
		_tweenDelayTime = 0;
		_canTween = false;
		_tweenOverDone = null;
		_tweenBeginFillAmount = 0;
		_tweenTargetFillAmount = 0;
	}

	void CalculateImage ()
	{
		// Under 0.03 both images hide. Above 0.97 the bar snaps to full and the edge image hides.
		// Otherwise the edge image sits at width*fill minus one unit.
		if (mainImage.fillAmount < 0.03f) {
			mainImage.gameObject.SetActive (false);
			fillImage.gameObject.SetActive (false);
		} else if (mainImage.fillAmount > 0.97f) {
			mainImage.fillAmount = 1.0f;
			mainImage.gameObject.SetActive (true);
			fillImage.gameObject.SetActive (false);
		} else {
			mainImage.gameObject.SetActive (true);
			fillImage.GetComponent <RectTransform> ().anchoredPosition = new Vector2 (_width * mainImage.fillAmount - 1, 0);
			fillImage.gameObject.SetActive (true);
		}
	}
}
