/// <summary>
/// Why the level start box is shown (for tracking and for what it offers).
/// </summary>
public enum ShowStartBoxReason
{
    otherReason,
    fromTask,
    fromAnimalBallActivity,
    fromGameBoardActivity,
    fromChristmasShopBox,
    fromChristmasLoginActivity,
    fromMapButton,
    fromDailyWinActivity,
    fromEasterDayActivity,
    keepSameReason,
    fromFindDucksActivity,
    fromFoodTruckActivity,
    fromGuitarStreakActivity,
    fromHalloweenActivity,
    fromCurrentFailedLevel,
    fromLuckyStreakActivity,
    fromOpenPresentActivity,
    fromSnowBallActivity,
    fromSpringTreeAddWaterPromptUI,
    fromTimeLimitedDecorActivity,
}
