/*
 * Lays out the active SpriteRenderers under this object, including its own, in a row or column
 * centred on this transform, or offset from that centre by _offset. Each sprite's extent in local
 * units is its rect size divided by pixelsPerUnit; sprites are placed one after another in
 * GetComponentsInChildren order, left to right or top to bottom. It runs on enable and from the
 * context menu, and renderers without a sprite are neither measured nor moved.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 默认 锚点为中心 轴向 水平
/// 依赖于 Sprite Renderer 和Sprite
/// </summary>
public class SpriteLayout : MonoBehaviour
{
    public enum LayoutType
    {
        Horizontal,
        Vertical,
    }

    [SerializeField]
    LayoutType _layoutType = LayoutType.Horizontal;

    [SerializeField]
    float _offset;
	

    void OnEnable()
    {
        Relayout();
    }

    [ContextMenu("Relayout")]
    public void Relayout()
    {
        // The static list is shared by every instance, so it is cleared before use and again
        // afterwards.
        _cacheList.Clear();

        List<SpriteRenderer> rendererList = _cacheList;
        // Passing false leaves out inactive children.
        GetComponentsInChildren(false, rendererList);
        float totalExtend = 0f;
        for (int i = 0; i < rendererList.Count; i++)
        {
            if (rendererList[i].sprite != null)
            {
                Sprite sprite = rendererList[i].sprite;
                if (_layoutType == LayoutType.Horizontal)
                {
                    totalExtend += (rendererList[i].sprite.rect.width / sprite.pixelsPerUnit);
                }
                else
                {
                    totalExtend += (rendererList[i].sprite.rect.height / sprite.pixelsPerUnit);
                }
            }
        }
        // Example: sprites 100 and 50 pixels wide at 100 pixels per unit give a total of 1.5 and a
        // start of -0.75, so the centres land at -0.25 and 0.5.
        float cachedExtend = -totalExtend * 0.5f + _offset;
        for (int i = 0; i < rendererList.Count; i++)
        {
            if (rendererList[i].sprite != null)
            {
                float spriteExtend = 0f;
                if (_layoutType == LayoutType.Horizontal)
                {
                    spriteExtend = rendererList[i].sprite.rect.width / rendererList[i].sprite.pixelsPerUnit;
                }
                else
                {
                    spriteExtend = rendererList[i].sprite.rect.height / rendererList[i].sprite.pixelsPerUnit;
                }

                Vector3 pos = rendererList[i].transform.localPosition;
                if (_layoutType == LayoutType.Horizontal)
                {
                    // Only the axis being laid out changes; the other two position components are
                    // kept.
                    pos.x = (cachedExtend + spriteExtend * 0.5f);
                }
                else
                {
                    // The sign is flipped so the first sprite sits at the top and later ones go
                    // downward.
                    pos.y = -(cachedExtend + spriteExtend * 0.5f);
                }
                rendererList[i].transform.localPosition = pos;
                cachedExtend += spriteExtend;
            }
        }
       
        _cacheList.Clear();
    }

    /// <summary>
    /// Shared buffer for GetComponentsInChildren, so each Relayout call avoids allocating a new
    /// list.
    /// </summary>
    static List<SpriteRenderer> _cacheList = new List<SpriteRenderer>();
}
