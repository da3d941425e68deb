/// <summary>
/// Two members, startPropId as zero and propId as one, in declaration order.
/// </summary>
public enum KeyLvPropConfEnum
{
    startPropId,
    propId,
}
