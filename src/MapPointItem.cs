using System.Collections.Generic;

/// <summary>
/// One place of the map where characters meet (MapPointConfig): when it is open (activeTasks /
/// unactiveTasks, an activity, a bought IAP key), when it is a boss point, which points it shuts
/// out while in use, the cutscenes played there, and the single (sActions) and repeated
/// (mActions, up to mMaxCount) animations played when no cutscene is.
/// </summary>
public class MapPointItem
{
    public string id;
    public int order;
    public bool boss;
    public int type;
    public List<List<string>> activeTasks = new List<List<string>>();
    public List<List<string>> unactiveTasks = new List<List<string>>();
    public List<string> bossStart = new List<string>();
    public List<string> bossEnd = new List<string>();
    public List<string> mutexPoints = new List<string>();
    public List<string> CutsceneIds = new List<string>();
    public List<string> sActions = new List<string>();
    public List<string> mActions = new List<string>();
    public int mMaxCount;
    public ActivityType activeActivity = ActivityType.Undefined;
    public ActivityType unActiveActivity = ActivityType.Undefined;
    public string activePurchasedIapKey = string.Empty;

    public MapPointItem(string id_)
    {
        id = id_;
    }

    /// <summary>One of CutsceneIds picked at random; empty when there are none.</summary>
    public string RandomCutsceneId
    {
        get { return CutsceneIds.Count == 0 ? string.Empty : CutsceneIds[UnityEngine.Random.Range(0, CutsceneIds.Count)]; }
    }

    /// <summary>One of actions picked at random; empty when there are none.</summary>
    public string GetRandomAction(List<string> actions)
    {
        return actions == null || actions.Count == 0 ? string.Empty : actions[UnityEngine.Random.Range(0, actions.Count)];
    }

    public override string ToString()
    {
        return string.Format("[MapPointItem] id = {0}, order = {1}, type = {2}, boss = {3}, activeTasks = {4}, unactiveTasks = {5}, cutscenes = {6}",
            id, order, type, boss, activeTasks.Count, unactiveTasks.Count, CutsceneIds.Count);
    }
}
