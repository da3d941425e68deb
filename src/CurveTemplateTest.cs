/*
 * On start, binds every child CurveTemplate to this transform and turns off their auto-destroy.
 */
using UnityEngine;

public class CurveTemplateTest : MonoBehaviour
{
    private CurveTemplate[] acts;
    // Use this for initialization
    void Start()
    {
        acts = GetComponentsInChildren<CurveTemplate>();
        foreach (CurveTemplate act in acts)
        {
            act.target = transform;
            act.info.autoDestroy = false;
        }
    }
}
