public class UITextLanguageReadCodeConfig : UITextLanguage
{
	protected override bool CheckHasAnyKeyMatch(LangConfig lang)
	{
		// The built-in table gives the key itself for a key it does not have.
		return !string.IsNullOrEmpty(langKey) && BuiltinLangConf.GetLangByKey(langKey + langKeyTail) != langKey + langKeyTail;
	}

	/// <summary>
	/// Reads text from BuiltinLangConf instead of the loaded language config; arg is ignored.
	/// </summary>
	protected override string GetLangByKey(string key, string arg)
	{
		return BuiltinLangConf.GetLangByKey(key);
	}
}
