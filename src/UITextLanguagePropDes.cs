/*
 * Localized text whose key is a prefix plus a prop enum name, such as "gameProp.des." plus the
 * name. Start is empty and the key check always passes, so the text changes only through SetProp.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITextLanguagePropDes : UITextLanguage
{
	protected override void Start()
	{
	}

	protected override bool CheckHasAnyKeyMatch(LangConfig lang)
	{
		return true;
	}

	public void SetProp(StartPropType type)
	{
		// SetProp may run before anything has assigned _text, so the Text is looked up on demand.
		if (_text == null)
		{
			_text = GetComponent<Text>();
		}
		langKey = "startProp.des." + type;
		Refresh();
	}

	public void SetProp(PropsType type)
	{
		if (_text == null)
		{
			_text = GetComponent<Text>();
		}
		langKey = "gameProp.des." + type;
		Refresh();
	}
}
