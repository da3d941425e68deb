/// <summary>
/// Column keys for the DiscountConf table, and the names must match the table's spelling exactly.
/// </summary>
public enum KeyDiscountConfEnum
{
    value,

    //for diamond
    diamondsCount,

    //for item
    itemType,
    itemCount,

    //others
    unlimitedLifeDruation
}
