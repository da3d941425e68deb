/*
 * Animates the automatic start props that a guitar streak grants at level start, and turns each
 * one into a bomb on the board. GetGroup picks a PropGroup by prop count, clones the bomb
 * animation once per target under that target's parent, and hides the template. Fly then logs and
 * tracks each prop's use and runs a timed action chain on every clone in parallel. Each chain
 * flies its clone to its target slot, then to its assigned board cell, and replaces that cell's
 * element with a bomb. When the last chain finishes, the group's command is told it is over.
 */
using UnityEngine;
using System;
using Spine;
using Spine.Unity;
using QuabeRex.Actions;

public class GuitarStreakActivityLevelStartPropGuitar : MonoBehaviour
{
    [SerializeField]
    private SkeletonAnimation _bombAnim;
    [SerializeField]
    private PropGroup[] propGroups;
    /// <summary>
    /// One layout per prop count; guitarCmd supplies the award list and the target cells, which are
    /// read with the same index as propTargets and propAnims.
    /// </summary>
    [Serializable]
    public class PropGroup
    {
        public UseGuitarStartPropCmd guitarCmd;
        public Transform[] propTargets;
        [HideInInspector]
        public SkeletonAnimation[] propAnims;
        public void CreateAnim(SkeletonAnimation bombAnim)
        {
            // One clone per target. Fly later reads gsActivityAward and availableCells at the same
            // indices, so those lists must be at least as long as propTargets.
            propAnims = new SkeletonAnimation[propTargets.Length];
            for (int i = 0; i < propTargets.Length; ++i)
            {
                propAnims[i] = UnityEngine.Object.Instantiate<SkeletonAnimation>(bombAnim);
                propAnims[i].transform.SetParent(propTargets[i].parent);
                // Each clone starts at its parent's origin, not at the target; the first flight
                // leg carries it to the target's local position.
                propAnims[i].transform.localPosition = Vector3.zero;
            }
        }
        public void Fly()
        {
            // Captured by every chain's closures, so it counts finished chains across the whole
            // group rather than per prop.
            int overCurveCount = 0;
            for (int i = 0; i < propAnims.Length; ++i)
            {
                SkeletonAnimation propAnim = propAnims[i];
                Transform targetProp = propTargets[i];
                AutoStartPropType propType = guitarCmd.gsActivityAward[i];
                SetSkin(i, guitarCmd.gsActivityAward[i]);
                CellModel targetCell = guitarCmd.availableCells[i];
                LevelController.Current.levelLog.AddAutoStartPropUsed(propType, 1);
                // The remaining count reported is the number of entries of this type in the award
                // list minus one, e.g. two Line_H entries report 1 on both uses, since the list is
                // not changed here.
                Tracker.Instance.TrackUseProp(UserModel.GetSystemId(SysteItemType.AutoStartProp, propType), RemainLsActivityAward(propType) - 1);
                // Per-prop timeline: the prop appears and flies to its slot at 0.55 s, flies to
                // the cell at 0.95 s, the curtain shakes at 1.85 s, and the bomb is placed at 1.95
                // s.
                propAnim.gameObject.RunActions(new MTDelayTime(0.55f), new MTCallFunc(() =>
                {
                    propAnim.gameObject.SetActive(true);
                    propAnim.AnimationState.SetAnimation(0, "strike", false);
                    propAnim.AnimationState.AddAnimation(0, "still", true, 0);
                    AnimCurveInfo info = new AnimCurveInfo(propAnim.transform.gameObject, targetProp.transform.localPosition.x, targetProp.transform.localPosition.y, 1, 1, 0.35f);
                    AnimCurveManager.Current.CurveFlyTo(info, "GuitarActivityProp1");
                }), new MTDelayTime(0.4f), new MTCallFunc(() =>
                {
                    // The cell's column and row are treated as grid-view local coordinates, taken
                    // to world space, then into the prop's parent space.
                    Vector3 targetLogicPos = LevelController.Current.currGridView.transform.TransformPoint(new Vector3(targetCell.col, targetCell.row, 0));
                    targetLogicPos = propAnim.transform.parent.InverseTransformPoint(targetLogicPos);
                    // Subtracting the prop's current local position turns the target into an
                    // offset from where the prop now sits.
                    targetLogicPos -= propAnim.transform.localPosition;
                    AnimCurveInfo info = new AnimCurveInfo(propAnim.gameObject, targetLogicPos.x, targetLogicPos.y, 1, 1, 1);
                    AnimCurveManager.Current.CurveFlyTo(info, "GuitarActivityProp2");
                }), new MTDelayTime(0.9f), new MTCallFunc(() =>
                {
                    LevelController.Current.currGridView.ShakeCurtain(targetCell);
                }), new MTDelayTime(0.1f), new MTCallFunc(() =>
                {
                    propAnim.AnimationState.SetAnimation(0, "arrived", false);
                    // The bomb's type is looked up from the prop type through GameConfig, and the
                    // new element then replaces the cell's current element.
                    ElementModel bomb = new ElementModel(ElementType.Bomb, (int)GameConfig.GetBombType(propType), ElementColor.None);
                    Engine.Instance.ReplaceElement(targetCell.element, bomb);
                    Element e = LevelController.Current.currGridView.GetElement(bomb);
                    e.ShowBombAnim();
                    Vector3 bombEffectPos = new Vector3(bomb.col, bomb.row, -1f);
                    EffectController.Current.ShowEffectAndDestroy("Assets/Art/AbResources/Activity/DailyEventGuitarStreak/bomb_jita.prefab", bombEffectPos, 0, 2.2f, 1f);
                }), new MTCallFunc(() =>
                {
                    // Runs after this chain's bomb step. Only the chain that brings the count up
                    // to propAnims.Length calls OverAllCurve, so Over runs once per Fly.
                    overCurveCount++;
                    if (overCurveCount == propAnims.Length)
                    {
                        OverAllCurve();
                    }
                }));
            }
        }

        /// <summary>
        /// Counts how often type appears in the award list, e.g. [ColorBomb, Line_H, ColorBomb]
        /// gives 2 for ColorBomb.
        /// </summary>
        private int RemainLsActivityAward(AutoStartPropType type)
        {
            int count = 0;
            foreach (var t in guitarCmd.gsActivityAward)
            {
                if (t == type) ++count;
            }
            return count;
        }

        private void OverAllCurve()
        {
            guitarCmd.Over();
        }

        public void SetSkin(int index, AutoStartPropType type)
        {
            string skinName = string.Empty;
            switch (type)
            {
                case AutoStartPropType.ColorBomb:
                    skinName = "color";
                    break;
                case AutoStartPropType.Square:
                    skinName = "cross";
                    break;
                case AutoStartPropType.Line_H:
                    skinName = "heng";
                    break;
                case AutoStartPropType.Line_V:
                    skinName = "shu";
                    break;
            }
            propAnims[index].Skeleton.SetSkin(skinName);
        }
    }

    /// <summary>
    /// The count is clamped to the number of groups and then used as a 1-based index, so a count
    /// above the group count selects the last group.
    /// </summary>
    public PropGroup GetGroup(int propCount)
    {
        propCount = Mathf.Clamp(propCount, 0, propGroups.Length);
        PropGroup prop = propGroups[propCount - 1];
        prop.CreateAnim(_bombAnim);
        // The template is hidden once the clones exist; Fly's first step activates each clone.
        _bombAnim.gameObject.SetActive(false);
        return prop;
    }
}
