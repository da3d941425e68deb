/*
 * Reads one reward entry of the Christmas reward config from a parsed JSON dict, then gives its
 * icon, its language key and whether it is a skin.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

using UnityEngine;

public class ChristmasConfigRewardItem
{
	public int index;
	public readonly bool isPreLevelGroup;
	public readonly SystemAwardItem reward;
	public int cost;
    public string cutscene;
    public bool holidayOnly;


	public ChristmasConfigRewardItem (Dictionary<string,MTJSONObject> v)
	{
		// Keys Index, Price, Cutscene, HolidayOnly and RewardItem are read directly, and
		// HolidayOnly counts as true for any casing of the string true.
		this.index = v [ "Index" ].i;
		this.cost = v [ "Price" ].i;
	    this.cutscene = v["Cutscene"].s;
        this.holidayOnly = v["HolidayOnly"].s.ToLower() == "true";
		var item = v [ "RewardItem" ];
		// A non-list RewardItem marks the prelevel booster group; a non-empty list uses only its
		// first item; an empty list leaves reward null, so RewardIsSkin returns false.
		if ( !item.isList )
		{
			isPreLevelGroup = true;
		}
		else if ( item.isList && item.count > 0 )
		{
			reward = new SystemAwardItem( item.list[0] );
		}
	}

	public Sprite CreateIcon()
	{
		if ( isPreLevelGroup )
		{
			return AssetUtility.CreatePreLevelGroupIcon();
		}
		
		return AssetUtility.CreateSystemItem( reward.type, reward.subType );
	}

	public string GetLangKey()
	{
		if ( isPreLevelGroup )
		{
			return "Prelevel_Boosters_Group";
		}

		switch ( reward.type )
		{
		case SysteItemType.Prop :
			return "gameProp.name." + (PropsType)(int)( reward.subType );
		case SysteItemType.StartProp :
			return "startProp.name." + (StartPropType)(int)( reward.subType );
		case SysteItemType.Skin :
			// Skin subtypes are cast to a string id and looked up in the current SkinConfig.
			return "skin.name." + SkinConfig.Current.GetItem( (string)reward.subType ).GetKey();
		default :
			return "";
		}
	}

	public bool RewardIsSkin()
	{
		return reward != null && reward.type == SysteItemType.Skin;
	}
}
