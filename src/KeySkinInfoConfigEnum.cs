/// <summary>
/// Skin info keys, id through furnitureType, numbered zero to ten.
/// </summary>
public enum KeySkinInfoConfigEnum
{
    id,
    index,
    unlockByVisit,
    initFree,
    coin,
    icon,
    cutscene,
    areaId,
    location,
    editorIcon,
    furnitureType,
}
