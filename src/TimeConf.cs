/// <summary>
/// Nine delay keys, numbered consecutively from zero in declaration order.
/// </summary>
public enum TimeConf
{
	hvOffsetDelay = 0,
	squareDelay,
	colorDelay,
	colorOffsetDelay,
	fishDelay,
	dyeDelay,
	dyeOffsetDelay,
	combinTriggerDelay,
	specialDelay,
}
