/*
 * Pulses a sprite's alpha between 0 and 1, one fade every 0.5 seconds, from Show until Hide. Hide
 * then fades it out through the Stop coroutine, deactivates it and marks it idle again.
 */
using System.Collections;
using UnityEngine;

public class GloveSelectCellEffect : MonoBehaviour
{
    private const float fadeTime = 0.5f;
    [SerializeField] private SpriteRenderer _sprite;

    public bool isIdle;

    private bool _hiding;
    private bool _isFadeIn;
    private float _timer;

    private void Awake()
    {
        _sprite.color = new Color(1f, 1f, 1f, 0f);
        isIdle = true;
    }

    private void Update()
    {
        // While hiding, only the Stop coroutine advances the timer.
        if(_hiding)
            return;

        _timer -= Time.deltaTime;
        SetSpriteAlpha();
        if(_timer <= 0f)
        {
            _isFadeIn = !_isFadeIn;
            _timer = fadeTime;
        }
    }

    public void Show()
    {
        isIdle = false;
        gameObject.SetActive(true);
        _sprite.color = new Color(1f, 1f, 1f, 0f);
        _timer = fadeTime;
        _hiding = false;
        _isFadeIn = true;
    }

    public void Hide()
    {
        if(isIdle)
            return;

        _hiding = true;
        if (_isFadeIn)
        {
            _isFadeIn = !_isFadeIn;
            // Flipping a fade-in keeps the alpha continuous. At timer 0.2 the fade-in alpha is 1 -
            // 0.2/0.5 = 0.6, and the new timer of 0.3 gives 0.3/0.5 = 0.6 on the fade-out.
            _timer = fadeTime - _timer;
        }
        StartCoroutine(Stop());
    }

    private void SetSpriteAlpha()
    {
        float ratio = _timer / fadeTime;
        _sprite.color = new Color(1f, 1f, 1f, _isFadeIn ? 1f - ratio : ratio);
    }

    private IEnumerator Stop()
    {
        while(_timer > 0f)
        {
            _timer -= Time.deltaTime;
            SetSpriteAlpha();
            yield return null;
        }
        gameObject.SetActive(false);
        isIdle = true;
    }
}
