/*
 * Shows a dye rug. Setting model finds and caches the child Spine skeleton, applies the
 * color-numbered DyeRug_ animation and masks it to the grid.
 */
using QuabeRex.Utils;
using UnityEngine;

public class DyeRugView : MonoBehaviour
{
    DyeRug _model;
    Spine.Unity.SkeletonAnimation _anim;

    public DyeRugView() { }

    public Spine.Unity.SkeletonAnimation anim { get { return _anim; } }
    public DyeRug model{
        get
        {
            return _model;
        }
        set
        {
            _model = value;
            UpdateView();
        }
    }

    void UpdateView()
    {
        UpdateAnim();
        // Nothing is shown if no child skeleton exists.
        if (_anim != null)
        {
            _anim.gameObject.InitSpineAnim("DyeRug_" + (int)model.color);
            LevelController.Current.gridMask.MaskGameObject(_anim.gameObject);
        }
    }

    void UpdateAnim()
    {
        if (_anim == null)
        {
            _anim = gameObject.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        }
    }
}
