/// <summary>
/// Holds one config file name, "SRIAP", in a read-only static array.
/// </summary>
public static class SrDataConfigEnums
{
    public static readonly string[] fileNames = new string[]
    {
        "SRIAP"
    };
}
