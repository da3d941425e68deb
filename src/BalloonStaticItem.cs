/// <summary>
/// Groups nine cutscene path strings into three sets of House, Island and Downtown fields: begin,
/// perion2End and perion0End. The struct only stores them, and being marked serializable it is
/// copied by value.
/// </summary>
[System.Serializable]
public struct BalloonStaticItem
{
    public string beginCutscenePath_House;
    public string beginCutscenePath_Island;
    public string beginCutscenePath_Downtown;

    public string perion2EndCutscenePath_House;
    public string perion2EndCutscenePath_Island;
    public string perion2EndCutscenePath_Downtown;

    public string perion0EndCutscenePath_House;
    public string perion0EndCutscenePath_Island;
    public string perion0EndCutscenePath_Downtown;

    /// <summary>
    /// Arguments fill the fields in order, group by group and each as House, Island, Downtown; all
    /// nine are strings, so swapped arguments still compile.
    /// </summary>
    public BalloonStaticItem(string beginHouseValue, string beginIslandValue, string beginDowntownValue,
                                string period2EndHouseValue, string period2EndIslandValue, string perion2EndDowntownValue,
                                string period0EndHouseValue,string period0EndIslandValue, string perion0EndDowntownValue)
    {
        beginCutscenePath_House = beginHouseValue;
        beginCutscenePath_Island = beginIslandValue;
        beginCutscenePath_Downtown = beginDowntownValue;

        perion2EndCutscenePath_House = period2EndHouseValue;
        perion2EndCutscenePath_Island = period2EndIslandValue;
        perion2EndCutscenePath_Downtown = perion2EndDowntownValue;

        perion0EndCutscenePath_House = period0EndHouseValue;
        perion0EndCutscenePath_Island = period0EndIslandValue;
        perion0EndCutscenePath_Downtown = perion0EndDowntownValue;
    }
}
