/// <summary>
/// One set of move animations of map characters (CharactorMoveAnimConfig): the animator states
/// for walking, running and going up and down stairs, and the speeds they are made for.
/// </summary>
public class CharactorMoveAnimConfigItem
{
    public string id;
    public string walkAnim = string.Empty;
    public string runAnim = string.Empty;
    public string ClimbStairsAnim = string.Empty;
    public string DecenStairsAnim = string.Empty;
    public float walkSpeed;
    public float runSpeed;
    public float defaultSpeed;

    public CharactorMoveAnimConfigItem(string id_)
    {
        id = id_;
    }

    /// <summary>Whether the animator state is one of this set's animations.</summary>
    public bool IsMove(UnityEngine.AnimatorStateInfo state)
    {
        return IsState(state, walkAnim) || IsState(state, runAnim) || IsState(state, ClimbStairsAnim) || IsState(state, DecenStairsAnim);
    }

    private static bool IsState(UnityEngine.AnimatorStateInfo state, string anim)
    {
        return !string.IsNullOrEmpty(anim) && state.IsName(anim);
    }
}
