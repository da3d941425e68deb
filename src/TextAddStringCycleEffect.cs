using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a base text followed by a growing run of dots ("Loading", "Loading.", "Loading.." …),
/// one more every interval seconds, starting over after maxCount.
/// </summary>
public class TextAddStringCycleEffect : MonoBehaviour
{
    [SerializeField]
    private Text _text;
    public string addString = ".";
    public int maxCount = 3;
    public float interval = 0.4f;

    private string _baseText = string.Empty;
    private int _count;
    private float _timer;

    public void SetBaseText(string baseText)
    {
        _baseText = baseText ?? string.Empty;
        _count = 0;
        _timer = 0f;
        Refresh();
    }

    private void Update()
    {
        _timer += Time.deltaTime;
        if (_timer < interval)
        {
            return;
        }
        _timer -= interval;
        _count = _count >= maxCount ? 0 : _count + 1;
        Refresh();
    }

    private void Refresh()
    {
        if (_text == null)
        {
            return;
        }
        var sb = new System.Text.StringBuilder(_baseText);
        for (int i = 0; i < _count; i++)
        {
            sb.Append(addString);
        }
        _text.text = sb.ToString();
    }
}
