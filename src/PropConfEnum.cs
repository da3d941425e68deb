/// <summary>
/// Three members with implicit values zero through two in declaration order.
/// </summary>
public enum PropConfEnum
{
    spoon,
    cross,
    color,
}
