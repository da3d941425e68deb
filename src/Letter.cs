using Spine.Unity;
using UnityEngine;

/// <summary>
/// The letter that a cutscene shows: Show(spine) turns on the given Spine animation and plays it from
/// its start; a pointer-up on the click target closes the letter, which turns the animation off again.
/// </summary>
public class Letter : ContentUIBase<Letter>
{
    [SerializeField]
    GameObject _clickTarget;

    SkeletonAnimation _spine;

    void Start()
    {
        if (!IsShow)
        {
            Hide();
        }
        EventTriggerListener.Get(_clickTarget).onUp += OnPointerUp;
    }

    public void Show(SkeletonAnimation spine)
    {
        Show();
        _spine = spine;
        if (_spine != null)
        {
            _spine.gameObject.SetActive(true);
            string anim = _spine.AnimationName;
            if (!string.IsNullOrEmpty(anim))
            {
                _spine.AnimationState.SetAnimation(0, anim, _spine.loop);
            }
        }
    }

    void OnPointerUp(GameObject go)
    {
        Hide();
    }

    public override void Hide()
    {
        if (_spine != null)
        {
            _spine.gameObject.SetActive(false);
            _spine = null;
        }
        base.Hide();
    }
}
