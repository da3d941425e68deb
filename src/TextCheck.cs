using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A layout check on a Text: CheckText fills it with the strings whose language key starts with findKey
/// (formatted as the game shows them) to see whether they fit its box.
/// </summary>
public abstract class TextCheck : MonoBehaviour
{
    public string findKey;

    protected Text text;
    protected RectTransform _rectTransform;

    protected virtual void Awake()
    {
        text = GetComponent<Text>();
        _rectTransform = GetComponent<RectTransform>();
    }

    public abstract void CheckText();

    protected string FormateString(string value)
    {
        return GameConfig.FormateString(value);
    }
}
