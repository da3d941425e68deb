/// <summary>
/// Config tables of the in-app purchase items.
/// </summary>
public enum IAPEnumsFileEnum
{
    IAP,
}
