/*
 * Base for map elements that destroy themselves when a map change starts. Awake subscribes to the
 * map-change-start event and OnDestroy unsubscribes.
 */
using UnityEngine;

/// <summary>
/// 地图元素基类，如果元素需要定制逻辑需要继承它
/// </summary>
public class ActivityMapBaseController : MonoBehaviour {


    protected virtual void Awake() {
        QuabeRex.EventManager.RegisterEvent(HopEnvController.MapChangeStartEvent, this.BeforeChangeMap);
    }

    protected virtual void BeforeChangeMap() {
        DestroyImmediate(this.gameObject);
    }

    protected virtual void OnDestroy() {
        QuabeRex.EventManager.UnregisterEvent(HopEnvController.MapChangeStartEvent, this.BeforeChangeMap);
    }
}
