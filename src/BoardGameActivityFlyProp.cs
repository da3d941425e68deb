/*
 * Sets up the flying reward animation. A diamond plays "fly" on the coin Spine and hides the
 * reward Spine. Any other item hides the coin Spine, picks a skin on the reward Spine and plays
 * "fly" there. Either Spine may be unassigned, and it is then skipped.
 */
using Spine.Unity;
using UnityEngine;

public class BoardGameActivityFlyProp : FlyProp
{
    [Tooltip("金币Spine")] [SerializeField] private SkeletonGraphic _coinSpine;
    [Tooltip("奖励Spine")] [SerializeField] private SkeletonGraphic _spine;

    public override void FlyInit()
    {
        if (item.type == SysteItemType.Diamond)
        {
            if (_coinSpine != null)
            {
                SpineUtil.PlayAnim(_coinSpine, "fly");
            }
            if (_spine != null)
            {
                _spine.gameObject.SetActive(false);
            }
        }
        else
        {
            if (_coinSpine != null)
            {
                _coinSpine.gameObject.SetActive(false);
            }
            if (_spine != null)
            {
                if (item.type == SysteItemType.StartProp)
                {
                    // Start props use their subtype's enum name as the skin, and other items use
                    // their type name, so the skin names must match those enum names.
                    StartPropType subType = (StartPropType)item.subType;
                    _spine.Skeleton.SetSkin(subType.ToString());
                }
                else
                {
                    _spine.Skeleton.SetSkin(item.type.ToString());
                }
                SpineUtil.PlayAnim(_spine, "fly");
            }
        }
    }
}
