/*
 * Once per second of unscaled time, scans every UI Text in the scene and makes any text whose
 * preferred size overflows its RectTransform fully transparent. Best-fit texts are measured at
 * their minimum best-fit size, so they are hidden only when even the smallest allowed size cannot
 * fit.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

class CheckLangConfig : MonoBehaviour
{
    private float checkMultiLangAutoGapTime = 1f;

    public void Update()
    {
        // Unscaled time keeps the one-second countdown running when Time.timeScale is zero.
        checkMultiLangAutoGapTime -= Time.unscaledDeltaTime;
        if (checkMultiLangAutoGapTime < 0f)
        {
            checkMultiLangAutoGapTime = 1f;
            Text[] objs = Object.FindObjectsOfType<Text>();
            foreach (Text o in objs)
            {
                if (o.resizeTextForBestFit)
                {
                    int ws = o.fontSize;
                    int min = o.resizeTextMinSize;
                    int max = o.resizeTextMaxSize;
                    // Best fit is turned off and the font set to its minimum before preferredWidth
                    // and preferredHeight are read, so the measurement uses the smallest size best
                    // fit could choose; the saved settings and font size are written back below.
                    o.resizeTextForBestFit = false;
                    o.fontSize = o.resizeTextMinSize;
                    RectTransform rt = o.GetComponent<RectTransform>();
                    if (o.preferredHeight > rt.rect.size.y || o.preferredWidth > rt.rect.size.x)
                    {
                        o.color = new Color(0f, 0f, 0f, 0f);
                    }
                    o.resizeTextForBestFit = true;
                    o.resizeTextMinSize = min;
                    o.resizeTextMaxSize = max;
                    o.fontSize = ws;
                }
                else
                {
                    RectTransform rt = o.GetComponent<RectTransform>();
                    if (o.preferredHeight > rt.rect.size.y || o.preferredWidth > rt.rect.size.x)
                    {
                        o.color = new Color(0f, 0f, 0f, 0f);
                    }
                }
            }
        }
    }
}
