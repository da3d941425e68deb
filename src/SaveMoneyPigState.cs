/// <summary>
/// Pig fill stages; each selects its own pig pose.
/// </summary>
public enum SaveMoneyPigState
{
	state1,
	state2,
	state3,
	state4,
	state5
}
