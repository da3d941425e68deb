/*
 * Filters player-entered names against swear words loaded from game config, through one lazily
 * created shared instance. Init must run before filtering to fill the two word sets. The
 * replacement text is read from the language config when the instance is created. Both filters
 * lowercase the input and return the replacement text on a hit, otherwise the input unchanged.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using QuabeRex;
using QuabeRex.Utils;

public class SwearWordsConfig {
    static SwearWordsConfig _instance;

    string NameFilter_Replace;

    HashSet<string> SwearSet = new HashSet<string>();
    HashSet<string> SwearENSet = new HashSet<string>();

    /// <summary>
    /// Created on first access, so the replacement text is looked up at that moment.
    /// </summary>
    public static SwearWordsConfig Current
    {
        get {
            if (_instance == null)
            {
                _instance = new SwearWordsConfig();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Adds to the existing sets and never clears them; each entry maps language codes to one word.
    /// </summary>
    public void Init()
    {
        string fileName = SwearWordsConfigEnumsFileEnum.SwearWords.ToString();
        Dictionary<string, MTJSONObject> dict = null;
        if (dict == null)
        {
            dict = Singleton<GameConfig>.Instance.GetConfig(fileName).dict;
        }

        if (dict != null)
        {
            // Get Top Level Key
            Dictionary<string, MTJSONObject>.Enumerator iter = dict.GetEnumerator();
            // Only the first top-level entry is read, and its dictionary holds the word entries.
            iter.MoveNext();
            Dictionary<string, MTJSONObject> config = iter.Current.Value.dict;

            foreach (string key in config.Keys)
            {
                MTJSONObject launguageData = config[key];
				for (int i = activeLang.Length - 1; i >= 0; i--)
				{
					string lang = activeLang[i];
					string word = launguageData.GetString(lang, string.Empty);
					if (string.IsNullOrEmpty(word))
					{
						continue;
					}

					// English words are kept apart so the beta filter can demand whole-word
					// matches for them.
					if (lang == "EN")
					{
						SwearENSet.Add(word);
					}
					else
					{
						SwearSet.Add(word);
					}
				}
			}
        }
        else
        {
            MTDebug.LogError("SwearWordsConfig:Init: Config is null.");
        }
    }

    public string SwearWordsFilter_beta(string _word)
    {
        if ((_word == null) ||
            (_word == String.Empty))
        {
            return _word;
        }

        string testWord = _word.ToLower();
        foreach (string curWord in SwearENSet)
        {
            if (testWord.Contains(curWord) == true)
            {
                // Example: with the English word cat, concat contains it but fails this pattern,
                // while my cat or cat1 matches, since a non a-z character or the string edge must
                // surround it.
                string pattern = string.Format(@"(^|[^a-z]){0}([^a-z]|$)", Regex.Escape(curWord));
                Regex regex = new Regex(pattern);
                bool isMath = regex.IsMatch(testWord);
                if(isMath == true)
                {
                    return NameFilter_Replace;
                }
            }
        }

        // Words of other languages still match as plain substrings.
        foreach (string curWord in SwearSet)
        {
            if (testWord.Contains(curWord) == true)
            {
                return NameFilter_Replace;
            }
        }

        return _word;
    }

    public string SwearWordsFilter(string _word)
    {
        if ((_word == null) ||
            (_word == String.Empty))
        {
            return _word;
        }

        string testWord = _word.ToLower();
        foreach (string curWord in SwearENSet)
        {
            // Unlike the beta variant, English words match inside longer words too, so concat is
            // replaced when cat is listed.
            if (testWord.Contains(curWord) == true)
            {
                return NameFilter_Replace;
            }
        }

        foreach (string curWord in SwearSet)
        {
            if (testWord.Contains(curWord) == true)
            {
                return NameFilter_Replace;
            }
        }

        return _word;
    }

    private SwearWordsConfig()
    {
        NameFilter_Replace = LangConfig.Current.GetLangByKey("NameFilter_Replace");
    }

	public static string[] activeLang = new string[] {
		"DE",
		"EN",
		"ES",
		"IT",
		"JP",
		"KR",
		"PT",
		"RU"
	};
}
