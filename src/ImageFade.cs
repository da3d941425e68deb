using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fades the Image on its object in to the alpha AlpValue over fadeTime seconds, then calls back.
/// </summary>
public class ImageFade : MonoBehaviour
{
    public float AlpValue = 1f;
    public float fadeTime = 0.3f;

    private Image _image;
    private float _elapsed = -1f;
    private Action _onDone;

    private Image TargetImage
    {
        get
        {
            if (_image == null)
            {
                _image = GetComponent<Image>();
            }
            return _image;
        }
    }

    /// <summary>
    /// Starts the fade; fromZero starts it from transparent, else from the image's alpha now.
    /// </summary>
    public void FadeInAnim(Action onDone, bool fromZero)
    {
        _onDone = onDone;
        if (fromZero)
        {
            SetAlpha(0f);
        }
        _elapsed = 0f;
    }

    /// <summary>
    /// Ends a running fade where it is; its callback is not called.
    /// </summary>
    public void StopActionAnim()
    {
        _elapsed = -1f;
        _onDone = null;
    }

    private void Update()
    {
        if (_elapsed < 0f || TargetImage == null)
        {
            return;
        }
        _elapsed += Time.deltaTime;
        float t = fadeTime <= 0f ? 1f : Mathf.Clamp01(_elapsed / fadeTime);
        SetAlpha(Mathf.Lerp(TargetImage.color.a, AlpValue, t));
        if (t >= 1f)
        {
            _elapsed = -1f;
            Action done = _onDone;
            _onDone = null;
            if (done != null)
            {
                done();
            }
        }
    }

    private void SetAlpha(float alpha)
    {
        if (TargetImage == null)
        {
            return;
        }
        Color c = TargetImage.color;
        c.a = alpha;
        TargetImage.color = c;
    }
}
