using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen black cover for cutscenes: ZoomOut closes it over the view, ZoomIn opens it and
/// hides the screen, ZoomInOut closes then opens.
/// </summary>
public class BlackScreen : ContentUIBase<BlackScreen>
{
    [SerializeField]
    private Image _cover;
    [SerializeField]
    private float _duration = 0.5f;

    public void ZoomOut()
    {
        StopAllCoroutines();
        Show();
        StartCoroutine(Fade(0f, 1f, false));
    }

    public void ZoomIn()
    {
        StopAllCoroutines();
        Show();
        StartCoroutine(Fade(1f, 0f, true));
    }

    public void ZoomInOut()
    {
        StopAllCoroutines();
        Show();
        StartCoroutine(FadeOutIn());
    }

    private IEnumerator FadeOutIn()
    {
        yield return Fade(0f, 1f, false);
        yield return Fade(1f, 0f, true);
    }

    private IEnumerator Fade(float from, float to, bool hideAtEnd)
    {
        for (float t = 0f; t < _duration; t += Time.deltaTime)
        {
            SetAlpha(Mathf.Lerp(from, to, t / _duration));
            yield return null;
        }
        SetAlpha(to);
        if (hideAtEnd)
        {
            Hide();
        }
    }

    private void SetAlpha(float alpha)
    {
        if (_cover != null)
        {
            Color c = _cover.color;
            c.a = alpha;
            _cover.color = c;
        }
    }
}
