/// <summary>
/// A red carpet addition with its own resource path, whose InitProperties sets only
/// eliminate-on-up-dead and leaves IsConvey false. VerifyFilter is true only for a non-null cell
/// whose addition is a red carpet.
/// </summary>
public class RedCarpetModel : AdditionModel
{
    public RedCarpetModel(AdditionType type, int hp, int rowSpan = 1, int colSpan = 1)
        : base(type, hp, rowSpan, colSpan)
    {

    }

    public override string ResPath
    {
        get
        {
            return "Level/Additions/RedCarpetAddition";
        }
    }

    public override void InitProperties()
    {
        _isElimOnUpDead = true;
    }

    public static bool VerifyFilter(CellModel cellModel)
    {
        if (cellModel != null && cellModel.HasAddition())
        {
            if (cellModel.addition.type == AdditionType.RedCarpet)
            {
                return true;
            }
        }

        return false;
    }
}
