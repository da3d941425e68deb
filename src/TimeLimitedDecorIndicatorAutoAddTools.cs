/*
 * Adds a context-menu action that calls AutoAddReference on each
 * TimeLimitedDecorMapIndicatorObject found on this object or its active descendants.
 */
using UnityEngine;

public class TimeLimitedDecorIndicatorAutoAddTools : MonoBehaviour
{
    [ContextMenu("自动挂载任务气泡的引用")]
    public void AutoAddIndicatorsReference()
    {
        TimeLimitedDecorMapIndicatorObject[] indicators = gameObject.GetComponentsInChildren<TimeLimitedDecorMapIndicatorObject>();
        for (int i = 0; i < indicators.Length; i++)
        {
            indicators[i].AutoAddReference();
        }
    }
}
