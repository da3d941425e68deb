/*
 * Swaps a button's image, and an optional Spine graphic, to highlight materials while it is
 * pressed, and fades the highlight in and out in place of the usual tint. DoStateTransition turns
 * selection states into Light or UnLight requests, which move a small state machine. Update
 * advances the fade each frame by writing a 0 to 1 percentage into the highlight materials, and
 * reaching Normal puts the default materials back. One fade timer serves both directions, so a
 * reversal mid-fade continues from the current percentage.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using Spine.Unity;

public class HighLightButton : Button
{
    /// <summary>
    /// Must be assigned, because SetHighlightPercentage writes to it without a null check; the
    /// Spine material is optional.
    /// </summary>
    public Material highlightedMat;
    public Material highLightedMatSpine;
    Material _mat;

    [SerializeField]
    Image _targetImg;
    [SerializeField]
    SkeletonGraphic _targetSpine;
    /// <summary>
    /// Captured in Awake so the Spine graphic can be restored on returning to Normal; the image
    /// goes back to its defaultMaterial instead.
    /// </summary>
    Material _defaultSpineMat;
    
    private enum State
    {
        Normal = 0,
        Highlighted,
        Normal2Highlighted,
        Highlighted2Normal,
        NoImageFound
    }
    State _state;

    float _passedTransitionTime;
    /// <summary>
    /// Fade length in seconds, used for both directions.
    /// </summary>
    float _transitionTime = 0.06f;

    #region Unity Method
    protected override void Awake()
    {
        base.Awake();

        InitTargetImage();
        InitTargetSpine();
        // Starting at the full time makes the first switch to Normal2Highlighted compute 0
        // elapsed, so the fade starts from the very beginning.
        _passedTransitionTime = _transitionTime;
    }

    public void InitTargetImage()
    {
        if (_targetImg == null)
            _targetImg = GetComponent<Image>();
        if (_targetImg == null)
            _targetImg = GetComponentInChildren<Image>();
    }

    public void InitTargetSpine()
    {
        if (_targetSpine == null)
            _targetSpine = GetComponent<SkeletonGraphic>();
        if (_targetSpine == null)
            _targetSpine = GetComponentInChildren<SkeletonGraphic>();

        if (_targetSpine != null)
            _defaultSpineMat = _targetSpine.material;
    }

    public void SetHighlightPercentage(float percentage)
    {
        percentage = Mathf.Clamp01(percentage);
        // Changes the material object itself, so anything else drawing with the same material
        // shows the same value.
        highlightedMat.SetFloat("_AdjustPercentage", percentage);
        if (highLightedMatSpine != null)
        {
            highLightedMatSpine.SetFloat("_AdjustPercentage", percentage);
        }
    }

    void Update()
    {
        switch (_state)
        {
            case State.Highlighted:
                break;
            case State.Highlighted2Normal:
                _passedTransitionTime += Time.deltaTime;
                // On the last frame the percentage can step past 0; the clamp in
                // SetHighlightPercentage keeps it in range.
                SetHighlightPercentage(1f - _passedTransitionTime / _transitionTime);
                if (_passedTransitionTime >= _transitionTime)
                {
                    _passedTransitionTime = _transitionTime;
                    SetState(State.Normal);
                }
                break;
            case State.Normal:
                break;
            case State.Normal2Highlighted:
                _passedTransitionTime += Time.deltaTime;
                SetHighlightPercentage(_passedTransitionTime / _transitionTime);
                if (_passedTransitionTime >= _transitionTime)
                {
                    _passedTransitionTime = _transitionTime;
                    SetState(State.Highlighted);
                }
                break;
            default:
                break;
        }
    }
    #endregion

    #region Private Method
    void Light()
    {
        // Pressing during a fade-out reverses it; pressing while already lit or fading in does
        // nothing.
        if (TestState(State.Normal, State.Highlighted2Normal))
        {
            SetState(State.Normal2Highlighted);
        }
    }

    void UnLight()
    {
        if (TestState(State.Highlighted, State.Normal2Highlighted))
        {
            SetState(State.Highlighted2Normal);
        }
    }

    bool TestState(params State[] states)
    {
        foreach (var item in states)
        {
            if (item == _state)
                return true;
        }
        return false;
    }

    void SetState(State s)
    {
        // Setting the current state again returns early, so the timer is not mirrored twice.
        if (s == _state)
            return;
        _state = s;
        switch (_state)
        {
            case State.Highlighted:
                break;
            case State.Highlighted2Normal:
                // Mirrors the elapsed time so the fade-out starts from the current percentage
                // rather than from full.
                _passedTransitionTime = _transitionTime - _passedTransitionTime;
                break;
            case State.Normal:
                // Materials change only here, after the fade-out ends, so the highlight stays
                // visible while it fades.
                if (_targetImg != null)
                    _targetImg.material = _targetImg.defaultMaterial;
                if (_targetSpine != null && _defaultSpineMat != null)
                {
                    _targetSpine.material = _defaultSpineMat;
                }
                break;
            case State.Normal2Highlighted:
                // Same mirroring: 0.02 s into a fade-out shows 1 - 0.02/0.06 = 0.667; switching
                // gives 0.06 - 0.02 = 0.04 elapsed, and 0.04/0.06 is again 0.667.
                _passedTransitionTime = _transitionTime - _passedTransitionTime;
                if (_targetImg != null)
                {
                    _targetImg.material = highlightedMat;
                    _targetImg.SetMaterialDirty();
                }
                if (_targetSpine != null && highLightedMatSpine != null)
                {
                    _targetSpine.material = highLightedMatSpine;
                    _targetSpine.SetMaterialDirty();
                    
                }
                break;
            default:
                break;
        }
    }
    #endregion

    /// <summary>
    /// Replaces the base tint transition. Press lights the button, and falling back to Highlighted
    /// (releasing while hovered) or to Normal unlights it. Disabled leaves it as it is.
    /// </summary>
    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        switch (state)
        {
            case SelectionState.Normal:
                UnLight();
                break;
            case SelectionState.Highlighted:
                UnLight();
                break;
            case SelectionState.Pressed:
                Light();
                break;
            case SelectionState.Disabled:
                break;
            default:
                break;
        }
    }
}
