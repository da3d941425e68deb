using EasyAlphabetArabic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rewrites its Text for right-to-left display (joined Arabic letters, wrapped lines) while the
/// language is Arabic: each new text once, at the end of the frame it was set in, or at once by
/// UpdateForArabic (before a size is read).
/// </summary>
[RequireComponent(typeof(Text))]
public class UITextAutoUpdateArabic : MonoBehaviour
{
    string _updated;

    void LateUpdate()
    {
        UpdateForArabic();
    }

    public void UpdateForArabic()
    {
        Text text = GetComponent<Text>();
        if (!LangConfig.Current.IsArabic() || text.text == _updated)
        {
            return;
        }
        text.text = EasyArabicCore.CorrectWithLineWrapping(null, text);
        _updated = text.text;
    }
}
