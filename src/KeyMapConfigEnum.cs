/// <summary>
/// Map config keys MapType, CarRacingMapPos, CarRacingHideMapGO, BonusLevelMapAnimalArea, valued
/// zero to three.
/// </summary>
public enum KeyMapConfigEnum
{
    MapType,   
    CarRacingMapPos,   
    CarRacingHideMapGO,
    BonusLevelMapAnimalArea,
}
