/*
 * Gathers small helpers, most of them for the reward fly-out. CreateGiftRewards splits reward
 * items into one or two rows, CreateOneLineGiftRewards creates them hidden and starts a coroutine,
 * and DelayCreateRewardItem reveals and flies them one at a time to spread-out positions sized
 * from the cached UI resolution. FlyGiftReward attaches a trail particle, drives a fly curve and
 * then swaps in an arrival particle. The other helpers join arrays into text, split lists, read
 * Spine animation lengths and decode \U escapes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using QuabeRex;
using Spine.Unity;
using UnityEngine.UI;
using QuabeRex.Actions;
using System.Collections;
using System.Text.RegularExpressions;
using System.Globalization;

public static class MiscUtils
{

    /// <summary>
    /// Joins the items with commas and no trailing comma: {1,2,3} gives "1,2,3", and an empty array
    /// gives an empty string.
    /// </summary>
    public static string  GetArrayString<T>(T[] array)
    {
        string str = string.Empty;
        for (int i = 0; i < array.Length; i++)
        {
            str += array[i].ToString();
            str += i == array.Length - 1 ? string.Empty : ",";
        }
        return str;
    }

    private static Vector2 _resolution = Vector2.zero;

    public static Vector2 ScreenResolution()
    {
        // Zero means the size has not been read yet, so the object named UI is looked up once and
        // its size reused after that.
        if (_resolution == Vector2.zero)
        {
            _resolution = GameObject.Find("UI").GetComponent<RectTransform>().sizeDelta;
        }
        return _resolution;
    }

    public static List<Transform> CreateGiftRewards(List<SystemAwardItem> items, Transform parent, Transform targetPosition = null, Action callback = null)
    {
        if (items == null || items.Count < 0)
        {
            return null;
        }
        var transItems = new List<Transform>();

        // Fewer than five items take one row; otherwise three go on an upper row and the rest on a
        // lower one, so 7 items give 3 and 4.
        if (items.Count < 5)
        {
            transItems = CreateOneLineGiftRewards(items, parent, targetPosition, 0f, callback);
        }
        else
        {
            List<SystemAwardItem> firstLineItems = new List<SystemAwardItem>();
            List<SystemAwardItem> secondLineItems = new List<SystemAwardItem>();

            firstLineItems.AddRange(items.GetRange(0, 3));
            secondLineItems.AddRange(items.GetRange(3, items.Count - 3));

            transItems.AddRange(CreateOneLineGiftRewards(firstLineItems, parent, targetPosition, 0.1f));
            // Only the lower row gets the callback, so it fires once, timed by that row's item
            // count.
            transItems.AddRange(CreateOneLineGiftRewards(secondLineItems, parent, targetPosition, -0.1f, callback));
        }

        return transItems;
    }

    private static List<Transform> CreateOneLineGiftRewards(List<SystemAwardItem> items, Transform parent, Transform targetPosition, float offsetY = 0f, Action callback = null)
    {
        var transItems = new List<Transform>();
        Vector3 skinScale = Vector3.one;
        for (int i = 0; i < items.Count; i++)
        {
            skinScale = Vector3.one;
            //皮肤缩放
            if (items[i].type == SysteItemType.Skin)
            {
                skinScale = new Vector3(2f, 2f, 1f);
            }
            var itemObj = AssetUtility.CreateRewardItem(items[i], parent);
            itemObj.transform.localScale = skinScale;
            itemObj.SetActive(false);
            transItems.Add(itemObj.transform);
        }

        var animationTime = 1.2f;
        var delayCreateTime = 0.1f;

        EffectController.Current.StartCoroutine(DelayCreateRewardItem(transItems, parent, targetPosition, offsetY, animationTime, delayCreateTime));

        if (parent != null && callback != null)
        {
            // Waits for the fly time plus one reveal step per item: 3 items give 1.2 + 3 × 0.1 =
            // 1.5 s.
            var delayTime = animationTime + items.Count * delayCreateTime;
            parent.gameObject.RunActions(new MTDelayTime(delayTime), new MTCallFunc(callback));
        }
        // The returned transforms are still inactive; the coroutine activates them one by one.
        return transItems;
    }

    static IEnumerator DelayCreateRewardItem(List<Transform> items, Transform parent, Transform targetPosition, float offsetY, float animationTime, float delayCreateTime)
    {
        // Centres the row on zero: 4 items get slots -1.5, -0.5, 0.5 and 1.5, and 3 items get -1,
        // 0 and 1, each multiplied by 15% of the width.
        int spanSpace = items.Count / 2;
        float modSpace = items.Count % 2 == 0 ? 0.5f : 0f;
        var resolution = ScreenResolution();

        float horOffset = 0.15f;
        float verOffset = 0.05f;
        for (int i = 0; i < items.Count; i++)
        {
            Vector3 targetPos = new Vector3(resolution.x * (horOffset * (i - spanSpace + modSpace)), resolution.y * (verOffset + offsetY), 0f);
            if (targetPosition != null)
            {
                // Shifts the spread by the target's offset from the parent, both taken in local
                // coordinates.
                targetPos += targetPosition.localPosition - parent.localPosition;
            }
            FlyGiftReward(items[i], targetPos, animationTime);

            yield return new WaitForSeconds(delayCreateTime);
        }
    }

    static void FlyGiftReward(Transform target, Vector3 distance, float time)
    {
        target.gameObject.SetActive(true);

        // Requires a FlyProp on the item or one of its children to name the trail particle.
        var path = target.GetComponentInChildren<FlyProp>().customParticle;
        GameObject particleObj = CreateParticle(target, path);

        var curve = AssetUtility.CreateCurveTemplate("Icecream_nei_FlyCurve");
        curve.target = target;
        curve.info.distanceX = distance.x;
        curve.info.distanceY = distance.y;
        curve.info.duration = time;
        target.gameObject.RunActions(new MTDelayTime(0.9f), new MTCallFunc(() =>
        {
            GameObject.Destroy(particleObj);
            GameObject parObj = CreateParticle(target, "Effects/Particle/Gold/arrived_reward");
            parObj.RunActions(new MTDelayTime(2f), new MTCallFunc(() =>
            {
                GameObject.Destroy(parObj);
            }));
        }));
        // Set last, so the curve starts only after its target and motion values are filled in.
        curve.isExecute = true;
    }


    static GameObject CreateParticle(Transform target, string path)
    {
        GameObject parObj = AssetUtility.InstantiatePrefab(path, true, true, true);
        parObj.transform.SetParent(target, false);
        parObj.transform.localPosition = Vector3.zero;
        EffectController.TrailRendererBugFix(parObj);
        return parObj;
    }

    static void SplitListByTow<T>(List<T> orign, out List<T> front, out List<T> back)
    {
        front = new List<T>();
        back = new List<T>();
        if (orign == null || orign.Count < 3)
        {
            return;
        }
        // Front gets count/2 rounded down plus one, and back gets the remainder: 5 items split 3
        // and 2, 4 items split 3 and 1, and fewer than 3 leave both lists empty.
        front.AddRange(orign.GetRange(0, (int)(orign.Count / 2f + 1)));
        back.AddRange(orign.GetRange((int)(orign.Count / 2f + 1), Mathf.CeilToInt((float)orign.Count / 2) - 1));
    }

    public static float SpineAnimationTime<T>(T component, string animationName) where T : ISkeletonComponent
    {
        Spine.Animation anim = component.SkeletonDataAsset.GetSkeletonData(true).FindAnimation(animationName);
        if (anim != null)
        {
            return anim.duration;
        }
        // Falls back to 0 when no animation has that name.
        return 0f;
    }
    
    public static string DecodeUTF16(string text)
    {
        // Each \U followed by eight characters is parsed as a hex code point and replaced by that
        // character, so \U00000041 becomes A.
        return Regex.Replace(text, @"\\U(?<Value>[a-zA-Z0-9]{8})",
    m => char.ConvertFromUtf32(int.Parse(m.Groups["Value"].Value, NumberStyles.HexNumber)));
    }
}
