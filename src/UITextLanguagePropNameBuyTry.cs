/*
 * Same as the buy variant, but prefixed with the localized "propBuy.try" label. langKey again
 * holds looked-up text: the try label, a space, then the prop's name.
 */
using UnityEngine.UI;

[UnityEngine.RequireComponent(typeof(Text))]
public class UITextLanguagePropNameBuyTry : UITextLanguagePropName
{
	protected override bool CheckHasAnyKeyMatch(LangConfig lang)
	{
		return true;
	}

	public override void SetProp(StartPropType type)
	{
		langKey = LangConfig.Current.GetLangByKey("propBuy.try") + " " + LangConfig.Current.GetLangByKey("startProp.name." + type);
		Refresh();
	}

	public override void SetProp(PropsType type)
	{
		langKey = LangConfig.Current.GetLangByKey("propBuy.try") + " " + LangConfig.Current.GetLangByKey("gameProp.name." + type);
		Refresh();
	}
}
