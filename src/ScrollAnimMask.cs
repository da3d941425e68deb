/*
 * Plays a scroll-unrolling Spine clip over a UI Image and drives the image's fill to match.
 * OpenAnim and CloseAnim store the callbacks, start the clip, keep its length and reset the
 * counters. Update adds frame time, calls the update callback and maps elapsed time to fillAmount,
 * rising on open and falling on close. At the end it hides the spine, snaps the fill to 1 or 0 and
 * calls the complete callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class ScrollAnimMask : MonoBehaviour
{

    [Tooltip("遮罩图")]
    [SerializeField]
    private Image _maskImage;

    [Tooltip("卷轴Spine")]
    [SerializeField]
    private Spine.Unity.SkeletonGraphic _scrollSpine;

    public Image MaskImage { get { return _maskImage; } }

    private bool _isShowAnim;//是否为打开动画

    private Action _onAnimUpdate;
    private Action _onAnimComplete;

    /// <summary>
    /// A non-positive length means idle and Update does nothing, so if PlayAnim returns zero or
    /// less the complete callback never runs.
    /// </summary>
    private float _timeLength = -1f;
    public float TimeLength { get { return _timeLength; } }
    public float TimeCount { get; private set; }
    public float LastTimeCount { get; private set; }

    public void OpenAnim(Action onAnimUpdate, Action onAnimComplete)
    {
        _onAnimUpdate = onAnimUpdate;
        _onAnimComplete = onAnimComplete;

        _isShowAnim = true;

        _scrollSpine.gameObject.SetActive(true);
        _timeLength = SpineUtil.PlayAnim(_scrollSpine, "open", false);
        TimeCount = 0f;
        LastTimeCount = 0f;


        UpdateRate(0);
    }

    public void CloseAnim(Action onAnimUpdate, Action onAnimComplete)
    {
        _onAnimUpdate = onAnimUpdate;
        _onAnimComplete = onAnimComplete;

        _isShowAnim = false;

        _scrollSpine.gameObject.SetActive(true);
        _timeLength = SpineUtil.PlayAnim(_scrollSpine, "close", false);
        TimeCount = 0f;
        LastTimeCount = 0f;
        this.UpdateRate(1f);
    }

    void Awake()
    {
        // Scales the spine by screen height against 1080, e.g. a height of 720 gives about 0.67.
        _scrollSpine.transform.localScale = Vector3.one * (Screen.height / 1080f);
    }

    void Update()
    {
        if (_timeLength > 0)
        {
            LastTimeCount = TimeCount;
            TimeCount += Time.deltaTime;

            if (_onAnimUpdate != null)
                _onAnimUpdate();

            // E.g. a 2 s clip at 0.5 s gives rate 0.25, so the fill is 0.25 when opening and 0.75
            // when closing.
            float rate = TimeCount / _timeLength;
            if (rate >= 1f)
            {
                _scrollSpine.gameObject.SetActive(false);
                _timeLength = -1;
                if (_isShowAnim)
                {
                    UpdateRate(1f);
                }
                else
                {
                    UpdateRate(0);
                }

                if (_onAnimComplete != null)
                    _onAnimComplete();
            }
            else if (_isShowAnim)
            {
                this.UpdateRate(rate);
            }
            else
            {
                this.UpdateRate(1f - rate);
            }
        }
    }

    private void UpdateRate(float rate)
    {
        _maskImage.fillAmount = rate;
        UpdateScrollSpinePos();
    }

    private void UpdateScrollSpinePos()
    {
        if (_maskImage.fillMethod == Image.FillMethod.Horizontal && _maskImage.fillOrigin == (int)Image.OriginHorizontal.Right)
        {
            // Only for horizontal fill from the right: the spine sits at the fill edge, x = width
            // × (0.5 − fill), so fill 0 puts it at +width/2 and fill 1 at −width/2.
            _scrollSpine.transform.localPosition = new Vector3(_scrollSpine.rectTransform.rect.width * (0.5f - _maskImage.fillAmount), 0f, 0f);
        }
    }

}
