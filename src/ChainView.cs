/*
 * Plays the Spine animations of one chain piece, either a connector between two cells or the body
 * on one cell. Init picks the skin from the color and sets the rotation and the animation set. It
 * also hides the separate break skeleton until PlayBreakAnim shows it. ShowJump and BlowShake
 * reach neighbouring connector views through the level's ChainController, using the position pair
 * key it builds.
 */
using QuabeRex.Actions;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;

public class ChainView : MonoBehaviour
{
    [SerializeField]
    SkeletonAnimation _anim;
    [SerializeField]
    SkeletonAnimation _breakAnim;

    int _type;

    bool _isBlowShaking;

    [HideInInspector]
    public Transform childNode;

    public void Init(ElementColor color, bool turn, bool connected)
    {
        var skin = "ColorChain_" + (int)color;
        _anim.Skeleton.SetSkin(skin);
        _breakAnim.Skeleton.SetSkin(skin);

        if (turn)
        {
            Vector3 euler = new Vector3(0, 0, 90);
            _anim.gameObject.transform.localEulerAngles = euler;
            _anim.Skeleton.FlipX = true;
        }

        // 1 for connectors, 2 for cell bodies; this number picks the still_, shake, break and
        // broken_ variants.
        _type = connected ? 1 : 2;   
        PlayStillAnim();
        // When the break skeleton finishes its animation, the whole chain object is hidden.
        _breakAnim.AnimationState.Complete += AnimComplete;
        _breakAnim.gameObject.transform.localPosition = new Vector3(0, 0, -1.1f);
        _breakAnim.gameObject.SetActive(false);

        if (transform.childCount > 0)
        {
            // The first child, if any, is the part BlowShake moves; without it BlowShake does
            // nothing.
            childNode = transform.GetChild(0);
        }
    }

    private void AnimComplete(Spine.TrackEntry entry)
    {
        gameObject.SetActive(false);
    }

    public void PlayBreakAnim(bool L)
    {
        // Once a break animation is on the main track, later break and shake calls are ignored.
        if (_anim.AnimationName.StartsWith("break"))
            return;
        // Example: a body piece breaking left plays break2_l here and broken_2 on the break
        // skeleton.
        string name = "break" + _type + "_" + (L ? "l" : "r");
        _anim.AnimationState.SetAnimation(0, name, false);

        var breakName = "broken_" + _type;
        _breakAnim.gameObject.SetActive(true);
        _breakAnim.AnimationState.SetAnimation(0, breakName, false);
        // Applies the newly set animation immediately with no time advance.
        _breakAnim.Update(0);
    }

    public void PlayShakeAnim(bool L)
    {
        if (_anim.AnimationName.StartsWith("break"))
            return;
        string name = "shake" + _type + "_" + (L ? "l" : "r");
        _anim.AnimationState.SetAnimation(0, name, false);
    }

    public void PlayStillAnim()
    {
        _anim.AnimationState.SetAnimation(0, "still_" + _type, false);
    }

	public void ShowJump(bool toLeft, float jumpHeightScale, GridPosition pos)
    {
        PlayShakeAnim(!toLeft);
        var chainController = LevelController.Current.currGridView.chainController;
        var grid = LevelController.Current.level.currentGrid;
        var _directions = Engine.SIDE_DIRECTIONS;
        for (int i = 0; i < _directions.Length; i++)
        {
            var dir = _directions[i];
            // Skips the neighbour on the side opposite to the jump direction.
            if (toLeft && dir == Vector2.right || !toLeft && dir == Vector2.left)
            {
                continue;
            }
            GridPosition side = new GridPosition(pos.row + (int)_directions[i].y, pos.col + (int)_directions[i].x);
            var chainView = chainController.GetChainViewByPos(pos, side);
            if (chainView != null)
            {
                // A neighbour connector shakes with the left variant when the direction's
                // components sum below zero, as for Vector2.left.
                chainView.PlayShakeAnim((dir.x + dir.y) < 0);
            }
        }
	}

    public void BlowShake(AnimationCurve curve, Vector2 direction, GridPosition pos, bool affectSide = true)
    {
        // Guards against overlapping shakes; the last action in the sequence clears the flag.
        if (_isBlowShaking)
            return;

        if (childNode == null)
            return;

        _isBlowShaking = true;

        // Moves by direction along the curve, over a duration equal to the time of its last key.
        MTFiniteTimeAction[] sequence = {
            new MTCurveMoveBy(curve, curve.keys[curve.keys.Length - 1].time, direction),
            new MTCallFunc(() =>
            {
                _isBlowShaking = false;
            })
        };

        childNode.gameObject.RunActions(sequence);

        if (!affectSide)
            return;
        
        var chainController = LevelController.Current.currGridView.chainController;
        var grid = LevelController.Current.level.currentGrid;
        var _directions = Engine.SIDE_DIRECTIONS;
        for (int i = 0; i < _directions.Length; i++)
        {
            var dir = _directions[i];
            GridPosition side = new GridPosition(pos.row + (int)_directions[i].y, pos.col + (int)_directions[i].x);
            var chainView = chainController.GetChainViewByPos(pos, side);
            if (chainView != null)
            {
                // Neighbours shake with half the offset and affectSide false, so the spread stops
                // after one step.
                chainView.BlowShake(curve, direction * 0.5f, side, false);
            }
        }


    }
}
