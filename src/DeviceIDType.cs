/// <summary>Kinds of device id: iOS advertising id, iOS vendor id, Android advertising id.</summary>
public enum DeviceIDType
{
    IDFA,
    IDFV,
    AAID,
}
