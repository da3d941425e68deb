/**
 * Global configuration for Juicer cutscenes
 */
using System;

/// <summary>
/// Marked serializable so serializers that honor System.Serializable can store and restore the six
/// path strings as plain fields.
/// </summary>
[System.Serializable]
public struct JuicerCutsceneConfig
{
    public string beginCutscenePath_House;
    public string beginCutscenePath_Island;
    public string beginCutscenePath_Downtown;

    public string endCutscenePath_House;
    public string endCutscenePath_Island;
    public string endCutscenePath_Downtown;

    /// <summary>
    /// Arguments go in a fixed order: the three begin paths (House, Island, Downtown), then the
    /// three end paths in the same order. All six are strings, so swapped arguments still compile.
    /// </summary>
    public JuicerCutsceneConfig(
        string beginHouseValue,
        string beginIslandValue,
        string beginDowntownValue,
        string endHouseValue,
        string endIslandValue,
        string endDowntownValue)
    {
        beginCutscenePath_House = beginHouseValue;
        beginCutscenePath_Island = beginIslandValue;
        beginCutscenePath_Downtown = beginDowntownValue;

        endCutscenePath_House = endHouseValue;
        endCutscenePath_Island = endIslandValue;
        endCutscenePath_Downtown = endDowntownValue;
    }
}
