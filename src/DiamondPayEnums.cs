/// <summary>
/// Holds one config file name, "DiamondPay", in a read-only static array.
/// </summary>
public static class DiamondPayEnums
{
    public static readonly string[] fileNames = new string[]
    {
        "DiamondPay"
    };
}
