/*
 * Chooses one of two Spine skeletons for an award. Diamonds use the coin skeleton, and other types
 * use the general skeleton with a skin named after the start-prop subtype or the item type.
 * UpdateView sets this up and plays "in" followed by a looping "still". HideAnim plays "out" on
 * whichever skeleton was last chosen.
 */
using UnityEngine;
using Spine.Unity;

public class BoardGameActivitySystemAwardItemView : SystemAwardItemView
{
    [SerializeField]
    [Tooltip("金币Spine")]
    private SkeletonGraphic _coinSpine;

    [SerializeField]
    [Tooltip("奖励Spine")]
    private SkeletonGraphic _spine;

    private SkeletonGraphic _currSpine;

    public override void UpdateView(SystemAwardItem awardItem)
    {
        base.UpdateView(awardItem);
        UpdateSpineSkin();
    }

    /// <summary>
    /// Relies on UpdateView having chosen a skeleton first; before that, _currSpine is unset.
    /// </summary>
    public override void HideAnim()
    {
        SpineUtil.PlayAnim(_currSpine, "out", false, 0);
    }

    private void UpdateSpineSkin()
    {
        // If the general skeleton is unassigned, no setup happens and _currSpine keeps its
        // previous value.
        if (_spine == null)
        {
            return;
        }
        
        _currSpine = _coinSpine;
        if (AwardItem.type == SysteItemType.Diamond)
        {
            _coinSpine.gameObject.SetActive(true);
            _spine.gameObject.SetActive(false);
        }
        else
        {
            _currSpine = _spine;
            _coinSpine.gameObject.SetActive(false);
            _spine.gameObject.SetActive(true);
            if (AwardItem.type == SysteItemType.StartProp)
            {
                StartPropType pType = (StartPropType)AwardItem.subType;
                // The subtype integer is cast to StartPropType, so the skin name is that enum
                // member's name and must match a skin in the skeleton.
                _spine.Skeleton.SetSkin(pType.ToString());
            }
            else
            {
                _spine.Skeleton.SetSkin(AwardItem.type.ToString());
            }
        }

        SpineUtil.PlayAnim(_currSpine, "in", false, 0);
        SpineUtil.AddAnim(_currSpine, "still", true, 0);
    }
}
