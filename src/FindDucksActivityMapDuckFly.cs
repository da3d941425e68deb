/*
 * Animates one found duck from the tapped screen point to the duck event's map entry. Create
 * instantiates the prefab with a random skin, and Play places it on the UI canvas. A coroutine
 * waits one frame and plays the in clip; when that completes, the flying clip starts along with a
 * one-second curve toward the entry. Afterwards the caller's callback runs and the object destroys
 * itself. The static instanceCount tracks live instances so FindDucksActivityEntry can wait for
 * all of them.
 */
using System;
using Spine;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;

public class FindDucksActivityMapDuckFly : MonoBehaviour
{
    /// <summary>
    /// Raised in Awake and lowered in OnDestroy.
    /// </summary>
    public static int instanceCount = 0;
    
    public SkeletonGraphic skeleton;

    private Vector3 _targetPos;
    private Action _onComplete;

    public static FindDucksActivityMapDuckFly Create()
    {
        GameObject prefabAsset = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<GameObject>("Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapDuck.prefab");
        GameObject flayGO = UnityEngine.Object.Instantiate(prefabAsset);
        FindDucksActivityMapDuckFly flay = flayGO.GetComponent<FindDucksActivityMapDuckFly>();
        // Integer Random.Range excludes its upper bound, so the skin name is one of 1 to 5.
        flay.skeleton.Skeleton.SetSkin(UnityEngine.Random.Range(1, 6).ToString());
        flay.skeleton.gameObject.SetActive(true);
        return flay;
    }

    public void Awake()
    {
        instanceCount++;
    }

    public void Play(Vector3 eggScreenPos, Action onComplete)
    {
        Canvas canvasUI = HopEnvController.Current.uiRoot;
        transform.SetParent(canvasUI.transform);
        transform.localScale = Vector3.one;
        transform.localEulerAngles = Vector3.zero;

        Vector2 startPos;
        // Converts the screen point into the canvas's local space using the canvas camera.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasUI.transform as RectTransform, eggScreenPos, canvasUI.worldCamera, out startPos);
        skeleton.gameObject.SetActive(true);
        GetComponent<RectTransform>().localPosition = startPos;

        _onComplete = onComplete;
        StartCoroutine(PlayEggJumpAnim());
    }

    private System.Collections.IEnumerator PlayEggJumpAnim()
    {
        // Waits one frame before starting, and marks the entry as animating so it is not treated
        // as idle while this duck flies.
        yield return null;
        if (FindDucksActivityEntry.Instance != null)
        {
            if (!FindDucksActivityEntry.Instance.isPlayingAnim)
            {
                FindDucksActivityEntry.Instance.isPlayingAnim = true;
            }
        }
        skeleton.AnimationState.SetAnimation(0, "in", false);
        skeleton.AnimationState.Complete += OnScaleComplete;
    }

    private void OnScaleComplete(TrackEntry trackEntry)
    {
        skeleton.AnimationState.Complete -= OnScaleComplete;
        skeleton.AnimationState.SetAnimation(0, "flying", false);
        Canvas canvasUI = HopEnvController.Current.uiRoot;
        // The target is the entry's world position, projected to the screen and then into canvas
        // local space, then offset by +70 on x and -90 on y.
        Vector2 targetPos = canvasUI.worldCamera.WorldToScreenPoint(FindDucksActivityEntry.Instance.transform.position);
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvasUI.transform as RectTransform, targetPos, canvasUI.worldCamera, out targetPos);
        targetPos.x += 70;
        targetPos.y -= 90;

        CurveTemplate curveUp = AssetUtility.CreateCurveTemplate("Ducks_FlyCurve1");
        curveUp.target = transform;
        // Curve distances are relative: the target minus the current local position.
        curveUp.info.distanceX = targetPos.x - transform.localPosition.x;
        curveUp.info.distanceY = targetPos.y - transform.localPosition.y;
        curveUp.info.duration = 1.0f;
        curveUp.endCallBack += OnFlyComplete;
        curveUp.isExecute = true;
    }

    private void OnFlyComplete()
    {
        // The callback runs before DestroyImmediate, so instanceCount still includes this duck
        // while the callback executes.
        if (_onComplete != null)
        {
            _onComplete();
        }
        DestroyImmediate(gameObject);
    }

    private void OnDestroy()
    {
        instanceCount--;
    }
}
