/// <summary>
/// One level target as the play tracker records it.
/// </summary>
public class TargetItem
{
    public ItemType type;
    public int subType;
    public ElementColor color;
    public int numReq;
    public int numElim;
}
