/*
 * Start-box decoration that selects the Spine skin named after the day index and plays the "Show"
 * state. ShowHideAnim fires the "Hide" trigger.
 */
using QuabeRex;
using Spine.Unity;
using UnityEngine;

public class ChristmasStartBoxUI : MonoBehaviour
{
    [SerializeField] private SkeletonGraphic _furnitureAni;
    [SerializeField] private Animator _animator;

    public void ShowHideAnim()
    {
        _animator.SetTrigger("Hide");
    }

    public void Refresh(int dayIndex)
    {
        if (gameObject == null)
        {
            return;
        }
        // A zero or negative day hides the box.
        if (dayIndex <= 0)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);
        try
        {
            // Day 3 selects skin "3". An ArgumentException from these calls is logged and the box
            // is hidden.
            _furnitureAni.Skeleton.SetSkin(dayIndex.ToString());
            _animator.Play(Animator.StringToHash("Show"), 0, 0);
        }
        catch (System.ArgumentException)
        {
            MTDebug.LogError($"[{nameof(ChristmasStartBoxUI)}:]day index out of range:{dayIndex}");
            gameObject.SetActive(false);
        }
    }
}
