/// <summary>
/// Savings progress: below the minimum, at or above it but not full, or full.
/// </summary>
public enum SaveMoneyState
{
	NotReachMininum,
	ReceiveMininumButNotFull,
	Full
}
