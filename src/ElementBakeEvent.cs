/*
 * Handles an HP change on a board element. Until the level log reports the baking-event collection
 * complete, each change becomes one collected cake that flies to the oven UI; after that the
 * change goes to the base handling. For a cake, the element counts it in the level log, moves
 * under the UI effects holder and gets a flying particle attached. It then follows the
 * "BakeEventCakeFlyCurve" animation curve toward the oven's cake target. Both the fly coroutine
 * and the curve's end callback call AddTarget, and a flag keeps the oven target from being added
 * twice.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using QuabeRex.Actions;
using QuabeRex.Utils;

public class ElementBakeEvent : Element
{
    /// <summary>
    /// Cleared in InitView and set by the first AddTarget call, so any later call returns without
    /// touching the oven UI.
    /// </summary>
    private bool _targetAdded;
        
    protected override void InitView()
    {
        base.InitView();
        _targetAdded = false;
    }

    public override void OnHPChange()
    {
        if (LevelController.Current.levelLog.BakingEventCollectCompeleted())
        {
            base.OnHPChange();
        }
        else
        {
            LevelController.Current.levelLog.CollectOneCake();

            transform.SetParent(EffectController.Current.uiEffectsHolder);
            
            string prefabPath = "Effects/Particle/target/target_flying2";
            GameObject flyParticle = AssetUtility.InstantiatePrefab(prefabPath);
            flyParticle.transform.SetParent(transform);
            flyParticle.transform.localPosition = Vector3.zero;

            gameObject.SetSortingLayer("AboveGrid");
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, -1);
            
            Vector2 flyTarget = LevelOvenUI.current.cakeFlyTarget.position;
            // The offset is taken in world space before flyTarget is converted into the holder's
            // local space, so it is the world distance the curve has to cover.
            Vector2 delta = flyTarget - new Vector2(transform.position.x, transform.position.y);
            flyTarget = EffectController.Current.uiEffectsHolder.InverseTransformPoint(flyTarget);

            float minPartclTime = 0.7f;
            float maxPartclTime = 1.6f;
            // The flight time grows with squared distance: 10 or less gives 0.7 s and 300 or more
            // gives 1.6 s. For example, delta (10,10) has sqrMagnitude 200, so the blend is
            // (200-10)/290 ≈ 0.655 and the time is 0.7 + 0.9·0.655 ≈ 1.29 s.
            float slerpVal = Mathf.InverseLerp(10f, 300f, delta.sqrMagnitude);
            float partclTime = Mathf.Lerp(minPartclTime, maxPartclTime, slerpVal);
            
            AnimCurveInfo info = new AnimCurveInfo(gameObject, delta.x, delta.y, gameObject.transform.localScale.x, gameObject.transform.localScale.y, partclTime);
            info.fadeOutTimePercentage = 0.1f;
            // The particle is moved to the holder before DestroySelf so it is not destroyed with
            // the cake, and it is pool-destroyed 1 s later. AddTarget here does nothing if
            // FlyDelay has already added the target.
            info.endCallBack = () => {
                AddTarget();

                flyParticle.transform.SetParent(EffectController.Current.uiEffectsHolder);
                AssetUtility.PoolDestroy(flyParticle, 1f);

                DestroySelf();
            };

            StartCoroutine(FlyDelay(0, info));
        }
    }

    void AddTarget()
    {
        if (_targetAdded)
        {
            return;
        }

        _targetAdded = true;

        LevelOvenUI.current.AddTarget();
    }

    /// <summary>
    /// Waits delayTime, then adds the oven target through the same once-only guard.
    /// </summary>
    IEnumerator AddTargetDelay(float delayTime)
    {
        yield return new WaitForSeconds(delayTime);

        AddTarget();
    }

    IEnumerator FlyDelay(float delayTime, AnimCurveInfo info)
    {
        yield return new WaitForSeconds(delayTime);

        AnimCurveManager.Current.CurveFlyTo(info, "BakeEventCakeFlyCurve");
        // Adds the target 0.1 s before the curve's duration ends, so the oven count updates
        // slightly ahead of the end callback.
        yield return new WaitForSeconds(info.duration - 0.1f);

        AddTarget();
    }
}
