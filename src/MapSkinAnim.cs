/*
 * Plays short procedural effects on its own transform, or hands any other name to a Spine
 * animation on the same object. Awake records the starting local position and scale. Every play
 * first calls Recover, which stops the running action and restores those values. Effects therefore
 * never stack, and their offsets are measured from that rest pose.
 */
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;
using UnityEngine;

public class MapSkinAnim : MonoBehaviour
{
    private Vector3 _pos;
    private Vector3 _scale;

    private MTActionState _animActionState;
    private string _animName;

    public string CurrAnimName
    {
        get{ return _animName; }
    }

    /// <summary>
    /// "shake" and "change" are built from timed scale and move actions relative to the rest pose,
    /// and they ignore loop and startTime. Any other non-empty name goes to ShowSpineAnim with both
    /// values. An empty or null name only leaves the object recovered.
    /// </summary>
    public void PlayAnim(string animName, bool loop = false, float startTime = 0)
    {
        Recover();

        _animName = animName;

        if (_animName == "shake") {
            // Squash, then restore: x is scaled by 1.041 and y by 0.935, then both return to rest.
            // z stays untouched throughout.
            var scale1 = new MTScaleTo (0.133333340287209f, _scale.x * 1.041f, _scale.y * 0.935f, _scale.z);
            var scale2 = new MTScaleTo (0.183333340287209f, _scale.x, _scale.y, _scale.z);
            var sequence = new MTSequence (scale1, scale2);
            _animActionState = gameObject.RunAction (sequence);
        } else if (_animName == "change") {
            // Six stages run in order, each moving and scaling together over the same duration.
            // Offsets are from the rest position, so action4 and action6 bring the object back
            // exactly to rest.
            var action1 = new MTSpawn (new MTMoveTo (0.133333340287209f, _pos + new Vector3 (0.021f, 0.219f, 0.000f)), new MTScaleTo (0.133333340287209f, _scale.x * 0.983f, _scale.y * 0.972f, _scale.z));
            var action2 = new MTSpawn (new MTMoveTo (0.050000000745058f, _pos + new Vector3 (0.0065f, 0.219f, 0.000f)), new MTScaleTo (0.050000000745058f, _scale.x * 0.995f, _scale.y * 0.955f, _scale.z));
            var action3 = new MTSpawn (new MTMoveTo (0.033333335071802f, _pos + new Vector3 (0.005f, 0.0365f, 0.000f)), new MTScaleTo (0.033333335071802f, _scale.x * 0.996f, _scale.y * 0.929f, _scale.z));
            var action4 = new MTSpawn (new MTMoveTo (0.050000000745058f, _pos + new Vector3 (0.000f, 0.000f, 0.000f)), new MTScaleTo (0.050000000745058f, _scale.x, _scale.y, _scale.z));
            var action5 = new MTSpawn (new MTMoveTo (0.100000001490116f, _pos + new Vector3 (-0.0045f, -0.158f, 0.000f)), new MTScaleTo (0.100000001490116f, _scale.x * 1.037f, _scale.y * 0.923f, _scale.z));
            var action6 = new MTSpawn (new MTMoveTo (0.100000001490116f, _pos + new Vector3 (0.000f, 0.000f, 0.000f)), new MTScaleTo (0.100000001490116f, _scale.x, _scale.y, _scale.z));
            var sequence = new MTSequence (action1, action2, action3, action4, action5, action6);
            _animActionState = gameObject.RunAction (sequence);
        } else if (!string.IsNullOrEmpty (animName)) {
            gameObject.ShowSpineAnim(animName, loop, startTime);
        }
    }
    /// <summary>
    /// Also clears the stored name, so CurrAnimName reads empty until the next play. Spine
    /// animations are not stopped here.
    /// </summary>
    public void Recover()
    {
        MTActionManager.StopAction(_animActionState);
        _animActionState = null;
        _animName = string.Empty;
        transform.localPosition = _pos;
        transform.localScale = _scale;
    }

    private void Awake()
    {
        _pos = transform.localPosition;
        _scale = transform.localScale;
    }

}
