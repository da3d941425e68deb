/*
 * Flying egg shown when a map egg is found. Create loads the prefab and applies a skin. Play
 * places the egg at the found egg's screen point under the UI canvas and starts the sequence: one
 * frame later it plays "strike", then switches to "still" and follows a curve for one second
 * toward the entry button. On landing, it calls the supplied callback with its parameter, waits
 * one second for the fly particle, and destroys itself. A static count of live eggs lets
 * overlapping flights share the entry's isPlayingAnim flag.
 */
using System;
using System.Collections;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

/// <summary>
/// 复活节 彩蛋飞行
/// </summary>
public class EasterDayActivityMapEggFly : MonoBehaviour
{
    public SkeletonGraphic skeleton;
    public GameObject scaleParticle;
    public GameObject flyParticle;

    private Vector3 _targetPos;

    private Action<EasterDayActivityMapEggFly, object> _onComplete;
    private object _onCompleteParams;
    /// <summary>
    /// Number of live flying eggs across all instances, raised in Awake and lowered in OnDestroy.
    /// </summary>
    private static int _instanceCount = 0;

    public static EasterDayActivityMapEggFly Create(string skinName)
    {
        var prefab = Resources.Load<GameObject>("Activity/EasterDay/Egg");
        var obj = Instantiate(prefab).GetComponent<EasterDayActivityMapEggFly>();
        obj.SetSkin(skinName);

        return obj;
    }

    public void Awake()
    {
        _instanceCount++;
        scaleParticle.SetActive(false);
        flyParticle.SetActive(false);
    }

    public void SetSkin(string skinName)
    {
        skeleton.gameObject.SetActive(true);
        skeleton.Skeleton.SetSkin(skinName);

    }

    public void Play(UnityEngine.Vector3 eggScreenPos, Action<EasterDayActivityMapEggFly, object> onComplete, object onCompleteParams)
    {
        var canvas = HopEnvController.Current.uiRoot;

        transform.SetParent(canvas.transform);
        transform.localScale = Vector3.one;
        transform.localEulerAngles = Vector3.zero;

        Vector2 pos;
        // Converts the screen point into the canvas's local space using the canvas camera,
        // matching the localPosition set below.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, eggScreenPos, canvas.worldCamera, out pos);

        skeleton.gameObject.SetActive(true);
        GetComponent<RectTransform>().localPosition = pos;

        _onComplete = onComplete;
        _onCompleteParams = onCompleteParams;

        StartCoroutine(PlayEggJumpAnim());
    }

    private IEnumerator PlayEggJumpAnim()
    {
        // Waits one frame before touching the entry and starting the animation.
        yield return null;

        if (EasterDayActivityEntry.Instance != null)
        {
            // If the entry is already marked as animating, its group is unfolded; otherwise the
            // egg only sets the mark.
            if (EasterDayActivityEntry.Instance.isPlayingAnim)
            {
                EasterDayActivityEntry.Instance.entryGroup.UnFold();
            }
            else
            {
                EasterDayActivityEntry.Instance.isPlayingAnim = true;
            }
        }

        scaleParticle.SetActive(true);
        skeleton.AnimationState.SetAnimation(0, "strike", false);
        skeleton.AnimationState.Complete += OnScaleComplete;
    }
    private void OnScaleComplete(Spine.TrackEntry trackEntry)
    {
        // Unsubscribes first, because Complete fires for every animation on the state, including
        // the "still" set next.
        skeleton.AnimationState.Complete -= OnScaleComplete;

        scaleParticle.SetActive(false);
        flyParticle.SetActive(true);
        skeleton.AnimationState.SetAnimation(0, "still", false);

        var canvas = HopEnvController.Current.uiRoot;

        // Converts the entry's world position to screen space and then to canvas-local space, the
        // same space as this egg's localPosition.
        Vector2 targetPos = canvas.worldCamera.WorldToScreenPoint(EasterDayActivityEntry.Instance.transform.position);

        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, targetPos, canvas.worldCamera, out targetPos);

        // Fixed offset in canvas units from the entry's position.
        targetPos.x += 70;
        targetPos.y -= 90;

        var curve = AssetUtility.CreateCurveTemplate("Eggs_fuhuo_FlyCurve2");

        curve.target = this.transform;
        // The curve moves the egg by a distance rather than to a point, so the offset is computed
        // from the egg's current position.
        curve.info.distanceX = targetPos.x - transform.localPosition.x;
        curve.info.distanceY = targetPos.y - transform.localPosition.y;
        curve.info.duration = 1;
        curve.endCallBack += OnFlyComplete;
        curve.isExecute = true;
    }


    void OnFlyComplete()
    {
        skeleton.gameObject.SetActive(false);

        if (_onComplete != null)
        {
            // The callback runs on arrival, before the one-second wait, so the counter updates
            // while the fly particle lingers.
            _onComplete(this, _onCompleteParams);
        }

        this.Invoke("OnArrivedComplete", 1f);
    }

    void OnArrivedComplete()
    {
        flyParticle.SetActive(false);

        DestroyImmediate(gameObject);
    }

    void OnDestroy()
    {
        _instanceCount--;

        // Only the last egg destroyed clears the entry's flag, so overlapping flights keep it set.
        if (EasterDayActivityEntry.Instance != null && _instanceCount == 0)
        {
            EasterDayActivityEntry.Instance.isPlayingAnim = false;
        }
    }
}
