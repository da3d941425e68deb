/// <summary>
/// TLD object keys, ObjectId through FinishCutscene, numbered zero to eight.
/// </summary>
public enum KeyTLDActivityObjConfEnum
{
    ObjectId,   
    FurnitureIds,   
    HouseId,   
    Cost,   
    PreObjIds,   
    Priority,
    NeedPlaySmokeAnim,
    EditorIcon,
    FinishCutscene,
}
