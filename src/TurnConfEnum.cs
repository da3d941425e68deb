/// <summary>
/// Seven members with implicit values zero through six in declaration order.
/// </summary>
public enum TurnConfEnum
{
    bubble,
    bubbleMaker,
    Conveyor,
    monster,
    chocolate,
    recolor,
    bomb,
}
