/*
 * Links one entry cell to one exit cell under a numeric id.
 */
using QuabeRex.Utils;
using QuabeRex;

public class Portal
{
    public int id;
    public CellModel teleIn;
    public CellModel teleOut;

    public Portal(int id)
    {
        this.id = id;
    }
}
