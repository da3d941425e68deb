/*
 * Stores already-localized text in langKey rather than a key. The text is the buy-button label, a
 * space, and the localized prop name. The key check always passes, so Refresh proceeds.
 */
using UnityEngine.UI;

[UnityEngine.RequireComponent(typeof(Text))]
public class UITextLanguagePropNameBuy : UITextLanguagePropName
{
	protected override bool CheckHasAnyKeyMatch(LangConfig lang)
	{
		return true;
	}

	public override void SetProp(StartPropType type)
	{
		langKey = LangConfig.Current.GetLangByKey("propBuy.button") + " " + LangConfig.Current.GetLangByKey("startProp.name." + type);
		Refresh();
	}

	public override void SetProp(PropsType type)
	{
		langKey = LangConfig.Current.GetLangByKey("propBuy.button") + " " + LangConfig.Current.GetLangByKey("gameProp.name." + type);
		Refresh();
	}
}
