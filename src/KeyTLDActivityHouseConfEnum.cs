/// <summary>
/// TLD house keys, HouseId through HouseMoodImageName, numbered zero to six.
/// </summary>
public enum KeyTLDActivityHouseConfEnum
{
    HouseId,   
    MailKeyImageName,   
    HouseNameKey,   
    HouseDescKey,   
    HouseUnlockEmailTitleKey,   
    HouseUnlockEmailContentKey,   
    HouseMoodImageName,   
}
