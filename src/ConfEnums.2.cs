public static class ConfEnums {
	/// <summary>
	/// Callers look tables up by index, so append new names; never reorder or insert.
	/// </summary>
	public static readonly string[] fileNames = {
		"CommonConf", //0
		"ElimConf", //1
		"BombWeight", //2
		"BombGen", //3
		"PropConf", //4
		"StartPropConf", //5
        "LvPropConf", //6
        "Mechanism", //7
		"TurnConf", //8
		"PropPay", //9
		"DiamondPay", //10
		"DiscountConf", //11
		"IAP", //12
		"DailyBonus", //13
		"LevelReward", //14
		"GiftList", //15
		"LevelSupply", //16
		"AddMoves",//17
	};
}
