/// <summary>
/// TLD common keys: inspirationDropProbability is zero, initialInspirationElemCount is one.
/// </summary>
public enum KeyTLDActivityCommonConfEnum
{
    inspirationDropProbability,   
    initialInspirationElemCount,   
}
