public class UITextLanguageReadCodeConfig : UITextLanguage
{
	/// <summary>
	/// Reads text from BuiltinLangConf instead of the loaded language config; arg is ignored.
	/// </summary>
	protected override string GetLangByKey(string key, string arg)
	{
		return BuiltinLangConf.GetLangByKey(key);
	}
}
