/// <summary>
/// Holds one config file name, "IAP", in a read-only static array.
/// </summary>
public static class IAPEnums
{
    public static readonly string[] fileNames = new string[]
    {
        "IAP"
    };
}
