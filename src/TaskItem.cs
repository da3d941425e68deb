using System.Collections.Generic;

/// <summary>
/// One map task of TaskConfig: what it costs (stars), how long it builds, which tasks must be
/// finished before it opens (activeTaskArr), its stage group, the cutscenes played when its
/// building starts and ends, and what finishing it unlocks (characters, fun facts, local mails).
/// </summary>
public class TaskItem
{
    private const string CUTSCENE_PATH = "Assets/Art/AbResources/Cutscence/{0}/{1}.prefab";

    public string id;
    public string areaId = string.Empty;
    public string icon = string.Empty;
    public int starCost;
    /// <summary>Seconds the building takes; 0 finishes the task as soon as it is started.</summary>
    public long buildTime;
    public bool buildFree;
    /// <summary>The first task of the task's stage group; empty outside a group.</summary>
    public string groupHead = string.Empty;
    /// <summary>The task's place in its stage group from 0; -1 outside a group.</summary>
    public int groupIndex = -1;
    public string sBuildCutsceneId = string.Empty;
    public string eBuildCutsceneId = string.Empty;
    public List<string> activeTaskArr = new List<string>();
    public string[] localMailWhenFinish = new string[0];
    public string[] UnLockCharactors = new string[0];
    public string[] UnlockFunFacts = new string[0];

    public TaskItem(string id_)
    {
        id = id_;
    }

    public string GetStartBuildCutsceneIdPath()
    {
        return GetCutscenePath(sBuildCutsceneId);
    }

    public string GetEndBuildCutsceneIdPath()
    {
        return GetCutscenePath(eBuildCutsceneId);
    }

    private string GetCutscenePath(string cutsceneId)
    {
        return string.IsNullOrEmpty(cutsceneId) ? string.Empty : string.Format(CUTSCENE_PATH, areaId, cutsceneId);
    }

    public override string ToString()
    {
        return string.Format("[TaskItem] id = {0}, areaId = {1}, starCost = {2}, buildTime = {3}, groupHead = {4}, groupIndex = {5}",
            id, areaId, starCost, buildTime, groupHead, groupIndex);
    }
}
