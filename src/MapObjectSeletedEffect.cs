/*
 * Makes a selected map object pulse darker and back by writing one grey color to every
 * SpriteRenderer and Spine SkeletonAnimation under it, then puts the colors back when it is
 * deselected. The static Selected and Cancel are the entry points. Selected adds or re-enables the
 * component and snapshots the child renderers with their colors. Update writes the pulse each
 * frame while selected, and cancel writes the snapshot back and clears it. Re-selecting an already
 * selected object restores its colors first, so the snapshot never records a pulse color.
 */
using System.Collections.Generic;
using Spine.Unity;
using UnityEngine;

public class MapObjectSeletedEffect : MonoBehaviour
{
    public bool beSelected { get; private set; }

    private SpriteRenderer[]     spriteList;
    private SkeletonAnimation[]  spineList;

    private readonly Dictionary<SpriteRenderer, Color>    SpritePrimitiveColor = new Dictionary<SpriteRenderer, Color>();
    private readonly Dictionary<SkeletonAnimation, Color> SpinePrimitiveColor  = new Dictionary<SkeletonAnimation, Color>();

    /// <summary>
    /// Depth of the pulse: brightness swings between 1 and 1 - Range.
    /// </summary>
    [Range(0, 1)]
    private float Range = 0.1f;

    /// <summary>
    /// Phase advance per second; at 4, one full cycle takes 2π/4, about 1.57 s.
    /// </summary>
    [Range(0, 10)]
    private float Speed = 4f;

    private float time;

    void Start()
    {
    }

    void Update()
    {
        if (!beSelected)
        {
            return;
        }

        // At phase 0, sin is 0, so r = 1 - 0.5 * 0.1 = 0.95; r falls to 0.9 at π/2 and rises to 1
        // at 3π/2.
        float r = 1 - ((Mathf.Sin(time % (Mathf.PI * 2)) + 1) / 2) * Range;
        // The grey replaces each renderer's own tint rather than scaling it, with alpha 1, until
        // cancel restores the snapshot.
        ChangeColor(new Color(r, r, r));

        time += Time.deltaTime * Speed;
    }

    public static void Selected(GameObject mapObject)
    {
        if (mapObject == null)
        {
            return;
        }

        var c = mapObject.GetComponent<MapObjectSeletedEffect>();
        if (c == null)
        {
            c = mapObject.AddComponent<MapObjectSeletedEffect>();
        }
        else
        {
            if (c.beSelected)
            {
                c.cancel();
            }
            c.enabled = true;
        }

        c.selected();
    }


    public static void Cancel(GameObject mapObject)
    {
        if (mapObject == null)
        {
            return;
        }

        var c = mapObject.GetComponent<MapObjectSeletedEffect>();
        if (c == null)
        {
            return;
        }

        c.cancel();
        c.enabled = false;
    }

    void selected()
    {
        spriteList = transform.GetComponentsInChildren<SpriteRenderer>();
        spineList = transform.GetComponentsInChildren<SkeletonAnimation>();

        // Cleared first because Dictionary.Add throws on a key that is already present.
        SpritePrimitiveColor.Clear();
        for (int i = spriteList.Length - 1; i >= 0; i--)
        {
            SpritePrimitiveColor.Add(spriteList[i], spriteList[i].color);
        }

        SpinePrimitiveColor.Clear();
        for (int i = spineList.Length - 1; i >= 0; i--)
        {
            var color = spineList[i].skeleton.GetColor();
            SpinePrimitiveColor.Add(spineList[i], color);
        }

        time = 0;
        beSelected = true;
    }

    void cancel()
    {
        if (spriteList != null)
        {
            for (int i = spriteList.Length - 1; i >= 0; i--)
            {
                // Looks up colors by the same renderer references captured in selected, so the
                // arrays and dictionaries must stay paired.
                spriteList[i].color = SpritePrimitiveColor[spriteList[i]];
            }
        }

        if (spineList != null)
        {
            for (int i = spineList.Length - 1; i >= 0; i--)
            {
                var color = SpinePrimitiveColor[spineList[i]];
                spineList[i].Skeleton.SetColor(color);
            }
        }

        spriteList = null;
        spineList = null;
        SpritePrimitiveColor.Clear();
        SpinePrimitiveColor.Clear();

        beSelected = false;
    }

    void ChangeColor(Color color)
    {
        for (int i = spriteList.Length - 1; i >= 0; i--)
        {
            spriteList[i].color = color;
        }

        for (int i = spineList.Length - 1; i >= 0; i--)
        {
            spineList[i].Skeleton.SetColor(color);
        }
    }
}
