using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// The game's texts in the chosen language. The table of a language is the config
/// "langConf_CODE" (a dict of key to text) read through GameConfig. GetDefaultLangByKey gives
/// the table's text with its {0} arguments filled; GetLangByKey also fills the player's names
/// (GameConfig.FormateString). A key missing from the table gives the built-in text
/// (BuiltinLangConf), else the key itself. The chosen code is kept in the preferences.
/// </summary>
public class LangConfig
{
    public const string CONFIG_PREFIX = "langConf_";
    public const string PREF_LANG_CODE = "curLangCode";
    public const string RANDOM_USER_NAME_KEY = "randomUserName";

    /// <summary>Codes of the languages the game offers.</summary>
    public static readonly string[] ActiveLang = new string[] { "en", "fr", "de", "es", "it", "pt", "ru", "ja", "ko", "cn", "zh", "ar" };

    /// <summary>Device language to language code.</summary>
    public static readonly Dictionary<SystemLanguage, string> langDict = new Dictionary<SystemLanguage, string>
    {
        { SystemLanguage.English, "en" },
        { SystemLanguage.French, "fr" },
        { SystemLanguage.German, "de" },
        { SystemLanguage.Spanish, "es" },
        { SystemLanguage.Italian, "it" },
        { SystemLanguage.Portuguese, "pt" },
        { SystemLanguage.Russian, "ru" },
        { SystemLanguage.Japanese, "ja" },
        { SystemLanguage.Korean, "ko" },
        { SystemLanguage.ChineseSimplified, "cn" },
        { SystemLanguage.ChineseTraditional, "zh" },
        { SystemLanguage.Arabic, "ar" },
    };

    private static LangConfig _current;
    private string _curLangCode;
    private Dictionary<string, string> _langKeys = new Dictionary<string, string>();
    private bool _fromAB;

    public static LangConfig Current
    {
        get
        {
            if (_current == null)
            {
                _current = new LangConfig();
            }
            return _current;
        }
    }

    /// <summary>The code in use; setting it keeps it and loads its table.</summary>
    public string CurLangCode
    {
        get { return _curLangCode; }
        set
        {
            _curLangCode = value;
            PlayerPrefsUtils<LangConfig>.Set(PREF_LANG_CODE, value);
            Load();
        }
    }

    /// <summary>Key to text of the table in use.</summary>
    public Dictionary<string, string> LangKeys
    {
        get { return _langKeys; }
    }

    /// <summary>Picks the language (saved choice, else the device's, else English) and loads its table.</summary>
    public void Init(bool fromAB)
    {
        _fromAB = fromAB;
        string code = PlayerPrefsUtils<LangConfig>.Get(PREF_LANG_CODE, (string)null);
        if (string.IsNullOrEmpty(code) || Array.IndexOf(ActiveLang, code) < 0)
        {
            string deviceCode;
            code = langDict.TryGetValue(Application.systemLanguage, out deviceCode) ? deviceCode : "en";
        }
        _curLangCode = code;
        Load();
    }

    /// <summary>The editor's load, outside play: the same tables.</summary>
    public void InitEditorData()
    {
        Init(false);
    }

    private void Load()
    {
        Dictionary<string, string> keys = new Dictionary<string, string>();
        MTJSONObject table = Singleton<GameConfig>.Instance.GetConfig(CONFIG_PREFIX + _curLangCode);
        if (table == null || table.dict == null)
        {
            MTDebug.LogError("[LangConfig] no table " + CONFIG_PREFIX + _curLangCode + (_fromAB ? " in the config bundle" : string.Empty));
        }
        else
        {
            foreach (KeyValuePair<string, MTJSONObject> kv in table.dict)
            {
                keys[kv.Key] = kv.Value.s;
            }
        }
        _langKeys = keys;
    }

    public string GetDefaultLangByKey(string key, params object[] args)
    {
        string text;
        if (key == null || !_langKeys.TryGetValue(key, out text))
        {
            text = BuiltinLangConf.GetLangByKey(key);
        }
        if (args != null && args.Length > 0 && text != null)
        {
            try
            {
                text = string.Format(text, args);
            }
            catch (FormatException)
            {
                MTDebug.LogError("[LangConfig] bad format of " + key + ": " + text);
            }
        }
        return text;
    }

    public string GetLangByKey(string key, params object[] args)
    {
        return GameConfig.FormateString(GetDefaultLangByKey(key, args), null);
    }

    public bool IsArabic()
    {
        return _curLangCode == langDict[SystemLanguage.Arabic];
    }

    public bool IsSimplifiedChinese()
    {
        return _curLangCode == langDict[SystemLanguage.ChineseSimplified];
    }

    public string AppNameLocalization()
    {
        return GetDefaultLangByKey("app_name");
    }

    /// <summary>One of the table's names for made-up players (keys randomUserName1, randomUserName2 …).</summary>
    public string GetRandomUserName()
    {
        List<string> names = new List<string>();
        foreach (KeyValuePair<string, string> kv in _langKeys)
        {
            if (kv.Key.StartsWith(RANDOM_USER_NAME_KEY, StringComparison.Ordinal))
            {
                names.Add(kv.Value);
            }
        }
        return names.Count > 0 ? names[UnityEngine.Random.Range(0, names.Count)] : string.Empty;
    }
}
