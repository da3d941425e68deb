/*
 * Full-screen input blocker loaded from Resources and kept as a single static instance. Show
 * creates the instance if it is missing, Hide destroys it, and SetMaskAlpha changes the alpha of
 * its "Mask" image when that child and image exist. As an escape handler, it always reports that
 * escape is allowed.
 */
using UnityEngine;
using UnityEngine.UI;

public class CommonBlock : MonoBehaviour, IEscape
{
    private static GameObject _blockObj;

    public static void ShowBlock()
    {
        // Repeated calls reuse the existing instance, so at most one blocker exists at a time.
        if (_blockObj == null)
        {
            var p = Resources.Load<GameObject>("CommonBlock");
            _blockObj = GameObject.Instantiate(p);
        }
    }

    public static void HideBlock()
    {
        if (_blockObj != null)
        {
            Destroy(_blockObj);
            _blockObj = null;
        }
    }

    public static void SetMaskAlpha(float alpha)
    {
        // Any missing part (the instance, the Mask child or its Image) makes the call do nothing.
        if (_blockObj == null)
        {
            return;
        }

        var mask = _blockObj.transform.Find("Mask");
        if (mask == null)
        {
            return;
        }

        var image = mask.GetComponent<Image>();
        if (image == null)
        {
            return;
        }

        var color = image.color;
        color.a = alpha;
        image.color = color;
    }
    public bool CanEscape()
    {
        return true;
    }
}
