using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An award icon that flies off to where the award goes (target, when one is set, else up and out
/// of the panel) and then hides. FlyInit prepares the look of the flight; onArrived runs when the
/// icon gets there, onDone after it is hidden.
/// </summary>
public class FlyProp : MonoBehaviour
{
    public SystemAwardItem item;
    /// <summary>The count label that goes with the icon (coins), hidden when it flies.</summary>
    public Text labelCoinReward;
    /// <summary>Name of the fly curve to use instead of the item's own.</summary>
    public string customCurve;
    /// <summary>Path of the particle that trails the icon.</summary>
    public string customParticle;
    public Transform target;
    public float flyTime = 0.6f;

    public StartPropType startPropType
    {
        get
        {
            if (item != null && item.type == SysteItemType.StartProp)
            {
                return (StartPropType)Convert.ToInt32(item.subType);
            }
            return StartPropType.None;
        }
    }

    public virtual void FlyInit()
    {
        if (labelCoinReward != null)
        {
            labelCoinReward.gameObject.SetActive(false);
        }
    }

    public void Fly(Action onArrived = null, Action onDone = null)
    {
        FlyInit();
        gameObject.SetActive(true);
        StartCoroutine(Flying(onArrived, onDone));
    }

    IEnumerator Flying(Action onArrived, Action onDone)
    {
        Vector3 start = transform.position;
        Vector3 end = target != null ? target.position : start + Vector3.up * 5f;
        float time = 0f;
        while (time < flyTime)
        {
            time += Time.deltaTime;
            transform.position = Vector3.Lerp(start, end, Mathf.Clamp01(time / flyTime));
            yield return null;
        }
        if (onArrived != null)
        {
            onArrived();
        }
        gameObject.SetActive(false);
        if (onDone != null)
        {
            onDone();
        }
    }
}
