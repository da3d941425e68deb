/*
 * Stacks the active Text children from top to bottom and resizes this rect to their total height.
 */
using UnityEngine;
using UnityEngine.UI;

public class GDPRLabelGroup : MonoBehaviour
{
    /// <summary>
    /// The context menu entry lets the layout be run from the editor.
    /// </summary>
    [ContextMenu("RefreshLayout")]
    public void RefreshLayout()
    {
        int count = transform.childCount;
        float localY = 0;
        float height = 0f;

        for (int i = 0; i < count; i++)
        {
            Transform child = transform.GetChild(i);

            // Inactive children and children without a Text component are skipped and add no
            // height.
            if (child.gameObject.activeSelf && child.GetComponent<Text>() != null)
            {
                RectTransform rectTrans = child as RectTransform;
                // A top pivot makes each anchored y the child's top edge; for example, heights 40
                // and 60 give y values 0 and -40 and a total height of 100.
                rectTrans.pivot = new Vector2(0.5f, 1);
                Vector2 anchoredPosition = rectTrans.anchoredPosition;
                rectTrans.anchoredPosition = new Vector2(anchoredPosition.x, localY);
                localY -= rectTrans.rect.height;
                height += rectTrans.rect.height;
            }
        }

        // Only the height changes; the width in sizeDelta is kept.
        RectTransform rectTransform = transform as RectTransform;
        Vector2 sizeDelta = rectTransform.sizeDelta;
        sizeDelta.y = height;
        rectTransform.sizeDelta = sizeDelta;
    }
}
