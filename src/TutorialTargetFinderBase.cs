/*
 * Abstract source of path strings for a tutorial's target, hidden targets, click target and arrow
 * position.
 */
using QuabeRex;
using UnityEngine;

public abstract class TutorialTargetFinderBase : MonoBehaviour
{

    public abstract string TargetPath();

    public abstract string[] UnvisibleTargetPaths();

    public abstract string ClickTargetPath();

    public abstract string ArrowPostionObjPath();
}
