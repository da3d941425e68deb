/// <summary>
/// Three members with implicit values zero through two in declaration order.
/// </summary>
public enum StartPropConfEnum
{
    startStrip,
    startSquare,
    startColor,
}
