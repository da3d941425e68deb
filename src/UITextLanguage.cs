using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the text of a language key on its Text: the key is langKey followed by langKeyTail, with
/// arg filled in for {0}. Setting langKeyTail or arg shows the new text at once; after setting
/// langKey call Refresh. At Start the text is shown when the language table has the key
/// (CheckHasAnyKeyMatch), else the Text keeps what it has.
/// </summary>
[RequireComponent(typeof(Text))]
public class UITextLanguage : MonoBehaviour
{
    public string langKey = string.Empty;
    [SerializeField]
    private string _langKeyTail = string.Empty;
    public string _arg = string.Empty;

    protected Text _text;

    public string langKeyTail
    {
        get { return _langKeyTail; }
        set
        {
            _langKeyTail = value;
            Refresh();
        }
    }

    public string arg
    {
        get { return _arg; }
        set
        {
            _arg = value;
            Refresh();
        }
    }

    /// <summary>The shown text; setting it shows a text of no key.</summary>
    public string textStr
    {
        get { return Text.text; }
        set { Text.text = value; }
    }

    private Text Text
    {
        get
        {
            if (_text == null)
            {
                _text = GetComponent<Text>();
            }
            return _text;
        }
    }

    private string FullKey
    {
        get { return langKey + _langKeyTail; }
    }

    /// <summary>Raised by LoadingTips once the screen is covered after a change of language.</summary>
    public const string CHANGE_UI_LANG_CONTENT_EVENT = "UITextLanguage_CHANGE_UI_LANG_CONTENT_EVENT";

    protected virtual void OnEnable()
    {
        QuabeRex.EventManager.RegisterEvent(CHANGE_UI_LANG_CONTENT_EVENT, Refresh);
    }

    protected virtual void OnDisable()
    {
        QuabeRex.EventManager.UnregisterEvent(CHANGE_UI_LANG_CONTENT_EVENT, Refresh);
    }

    protected virtual void Start()
    {
        if (CheckHasAnyKeyMatch(LangConfig.Current))
        {
            Refresh();
        }
    }

    protected virtual bool CheckHasAnyKeyMatch(LangConfig lang)
    {
        return !string.IsNullOrEmpty(langKey) && lang.LangKeys.ContainsKey(FullKey);
    }

    protected virtual string GetLangByKey(string key, string arg)
    {
        return string.IsNullOrEmpty(arg) ? LangConfig.Current.GetLangByKey(key) : LangConfig.Current.GetLangByKey(key, arg);
    }

    /// <summary>Shows the text of the key (nothing changes while langKey is empty).</summary>
    public void Refresh()
    {
        if (string.IsNullOrEmpty(langKey))
        {
            return;
        }
        Text.text = GetLangByKey(FullKey, _arg);
        if (LangConfig.Current.IsArabic())
        {
            // joined letters, right to left, as ComboAnim shapes a key's text
            Text.text = EasyAlphabetArabic.EasyArabicCore.CorrectWithLineWrapping(null, Text);
        }
    }
}
