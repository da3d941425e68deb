/*
 * Provides one globally reachable press-progress bar. Awake registers the instance as Current and
 * hides it, Show moves it to a screen point, and UpdatePrograss sets the fill.
 */
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

public class EditorPressProgress : MonoBehaviour
{
    void Awake()
    {
        _current = this;
        rt = transform.GetComponent<RectTransform>();
        Hide();
    }

    void Start()
    {

    }

    void Update()
    {
    }

    static EditorPressProgress _current;
    public Image bar;

    RectTransform rt;

    public static EditorPressProgress Current { get { return _current; } }

    public void Show(Vector2 screenPos)
    {
        // Converts screen pixels to canvas units; with scale factor 2, the point (400, 200)
        // becomes (200, 100).
        rt.anchoredPosition = screenPos / bar.canvas.scaleFactor;
        this.gameObject.SetActive(true);
    }

    public void Hide()
    {
        this.gameObject.SetActive(false);
    }

    public void UpdatePrograss(float progress)
    {
        bar.fillAmount = progress;
    }
}
