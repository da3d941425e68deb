using EasyAlphabetArabic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Rewrites its Text for right-to-left display (joined Arabic letters, wrapped lines) while the
/// language is Arabic.
/// </summary>
[RequireComponent(typeof(Text))]
public class UITextAutoUpdateArabic : MonoBehaviour
{
    public void UpdateForArabic()
    {
        if (!LangConfig.Current.IsArabic())
        {
            return;
        }
        Text text = GetComponent<Text>();
        text.text = EasyArabicCore.CorrectWithLineWrapping(null, text);
    }
}
