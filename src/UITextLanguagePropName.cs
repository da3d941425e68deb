/*
 * Name variant of the prop text: SetProp builds "startProp.name." or "gameProp.name." plus the
 * enum name and refreshes. The overrides are virtual so that subclasses can replace the key.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UITextLanguagePropName : UITextLanguage
{
	protected override void Start()
	{
	}

	protected override bool CheckHasAnyKeyMatch(LangConfig lang)
	{
		return true;
	}

	public virtual void SetProp(StartPropType type)
	{
		langKey = "startProp.name." + type;
		Refresh();
	}

	public virtual void SetProp(PropsType type)
	{
		langKey = "gameProp.name." + type;
		Refresh();
	}
}
