using System.Collections.Generic;

/// <summary>
/// How one map character walks (CharactorConfig): its usual move animation set (defaultWalk) and
/// the others it uses between the finish of walkStartTasks[i] and the finish of walkEndTasks[i]
/// (walks[i]; the first such window open wins).
/// </summary>
public class CharactorConfigItem
{
    public string id;
    public string defaultWalk = string.Empty;
    public List<string> walks = new List<string>();
    public List<string> walkStartTasks = new List<string>();
    public List<string> walkEndTasks = new List<string>();

    public CharactorConfigItem(string id_)
    {
        id = id_;
    }

    /// <summary>The move animation set the character uses now on user's map.</summary>
    public string GetWalkAnim(UserModel user)
    {
        for (int i = 0; i < walks.Count; i++)
        {
            string start = i < walkStartTasks.Count ? walkStartTasks[i] : string.Empty;
            string end = i < walkEndTasks.Count ? walkEndTasks[i] : string.Empty;
            if (user.IsActive(start) && (string.IsNullOrEmpty(end) || !user.IsActive(end)))
            {
                return walks[i];
            }
        }
        return defaultWalk;
    }
}
