/*
 * Shows a full-screen casino Spine animation. Show creates a fresh instance under the content
 * object and starts its starting animation, and Hide destroys that instance. Start hides the view,
 * closes it on pointer-up over the click target, and rescales for the screen's aspect ratio.
 */
using Spine.Unity;
using UnityEngine;

public class Casino : ContentUIBase<Casino>
{
    [SerializeField]
    GameObject _clickTarget;
    
    override public void Show()
    {
        base.Show();

        _spine = AssetUtility.InstantiatePrefab("CasinoSpine", true, true, true).GetComponent<SkeletonGraphic>();
        _spine.transform.SetParent(_content.transform);
        _spine.transform.localPosition = Vector3.zero;
        _spine.transform.localScale = Vector3.one;
        _spine.transform.localRotation = Quaternion.identity;
        _spine.AnimationState.SetAnimation(0, _spine.startingAnimation, _spine.startingLoop);
    }

    void Start()
    {
        Hide();

        var listener = EventTriggerListener.Get(_clickTarget);
        listener.onUp += OnPointerUp;

        var rate = (float)Screen.width / Screen.height;
        // The scale is relative to 16:9; a 2:1 screen gives 1.778 / 2 ≈ 0.889.
        var scale = 16f / 9f / rate;
        transform.localScale *= scale;
    }

    void OnPointerUp(GameObject go)
    {
        Hide();
    }

    override public void Hide()
    {
        // _spine exists only after Show, so it is destroyed only while shown.
        if (IsShow)
        {
            Destroy(_spine.gameObject);
        }

        base.Hide ();
    }

    SkeletonGraphic _spine;
}
