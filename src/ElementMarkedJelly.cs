/*
 * Lets a marked jelly credit a level target and send a flying copy of itself toward that target's
 * display. TryCollectOriginal checks the level for an unfilled target matching this element's
 * color, registers the collection, and passes the returned target index to
 * ShowCollectAnimOriginal. That method builds the flying view and queues two callbacks on it: one
 * placing it at the jelly, one starting the curve flight and its effect.
 */
using UnityEngine;
using Spine.Unity;
using MTAnimKit;
public class ElementMarkedJelly : Element
{
    public const string ANIM_NAME_POPCORN_BUCKET_REPLACE = "PopcornBucketReplace";

    public ElementMarkedJelly()
	{
	}

	public void TryCollectOriginal()
    {
        var type = ItemType.Element;
        var id = 1;
        var color = element.color;

        // The target is credited only while some remain, and the fly animation plays only when the
        // add returns an index of 0 or more.
        if (LevelController.Current.level.CheckThenGetRemainNumOfTarget(type, id, color) > 0)
        {
            var i = LevelController.Current.level.TryAddElimItemToTargets(type, id, color);
            if (i >= 0)
            {
                ShowCollectAnimOriginal(i);
            }
        }


        // Separately, when the level has none left of the element target with id 38 and no color,
        // and the grid reports no matching plank for this element, an effect plays at the jelly's
        // cell.
        if (LevelController.Current.level.CheckThenGetRemainNumOfTarget(ItemType.Element, 38, ElementColor.None) <= 0)
        {

            if (!LevelController.Current.currGridView.model.HasSpecifiedPlank(element))
            {
                EffectController.Current.ShowEffectAndDestroy("Effects/Particle/brick_eliminate/PillowTags_eliminate", new Vector2(element.col, element.row));

            }
        }
    }

    // 老的收集元素_animCurveTargetEliminate,注意look和popcorn的区别。
    void ShowCollectAnimOriginal(int index)
    {
        TargetModel targetModel = LevelController.Current.level.targets[index];
        GameObject flyView = AssetUtility.CreateFlyingTargetByTargetModel(targetModel, this.element);

        // hide
        flyView.transform.position = new Vector3(-9999, -9999, 0);
        // The jelly's world position is captured now and applied to the fly view in the first
        // callback.
        Vector3 flyViewPos = transform.position;

        // show the flying view above the grid
        SkeletonRenderer sr = flyView.GetComponentInChildren<SkeletonRenderer>();
        if (sr != null)
        {
            Renderer r = sr.gameObject.GetComponentInChildren<Renderer>();
            if (r != null)
            {
                r.sortingLayerName = MTAnimSortingLayerName.AboveGrid;
            }
        }

        ShowCollectEffect();

        int curveIndexUsed = 0;
        QuabeRex.Actions.MTActionExtension.RunActions(flyView,
            new QuabeRex.Actions.MTCallFunc(
                () =>
                {
                    // The null checks skip the callback's work if the fly view has been destroyed
                    // by the time it runs.
                    if (flyView != null)
                    {
                        flyView.transform.position = flyViewPos;
                        ShowAnim("still");
                    }
                }
            ),
            new QuabeRex.Actions.MTCallFunc(() =>
                {
                    if (flyView != null)
                    {
                        EffectController.Current.ItemFlyToTargetByAnimCurve(flyView, index
                           , false, 0f, curveIndexUsed);

                        ShowCollectFlyEffect(flyView, index, curveIndexUsed);
                    }
                })
            );


    }
}
