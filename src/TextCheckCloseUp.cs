/*
 * Renders each string of every active language whose key starts with findKey into the text. It
 * logs an error when the preferred height exceeds the rect, then restores the original language.
 */
using UnityEngine;

public class TextCheckCloseUp : TextCheck
{
	public override void CheckText ()
	{
		LangConfig lc = LangConfig.Current;
		string oldLang = lc.CurLangCode;
		foreach (string lang in LangConfig.ActiveLang) {
			lc.CurLangCode = lang;
			foreach (string key in lc.LangKeys.Keys) {
				if (key.StartsWith (findKey)) {
					string value = FormateString (lc.GetDefaultLangByKey (key, new object[] { }));
					text.text = value;
					if (text.preferredHeight > _rectTransform.rect.size.y) {
						MTDebug.LogError (lang + " " + key + " " + value);
					}
				}
			}
		}
		lc.CurLangCode = oldLang;
	}
}
