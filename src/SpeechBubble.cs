using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A speech bubble: the text of a language key over its target.
/// </summary>
public class SpeechBubble : UIBubbleBase
{
    [SerializeField]
    private Text _text;

    /// <summary>
    /// Says the text of langKey after delay seconds. A bubble that is already speaking keeps its
    /// words unless force is set.
    /// </summary>
    public void Speak(float delay, string langKey, bool force = false, bool usePadding = false)
    {
        if (IsShowing && !force)
        {
            return;
        }
        if (_text != null)
        {
            _text.text = LangConfig.Current.GetLangByKey(langKey);
        }
        Begin(delay, usePadding, false);
    }
}
