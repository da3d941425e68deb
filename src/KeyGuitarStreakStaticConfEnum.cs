/// <summary>
/// Guitar streak static keys: House begin cutscene is zero, House end cutscene is one.
/// </summary>
public enum KeyGuitarStreakStaticConfEnum
{
    beginCutscenePath_House,   
    endCutscenePath_House,   
}
