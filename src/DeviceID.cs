/// <summary>The id the trackers know the device by, and what kind of id it is.</summary>
public class DeviceID
{
    public string id;
    public DeviceIDType type;
}
