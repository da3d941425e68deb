using System.Collections.Generic;

/// <summary>
/// One map object of the table "ObjectConfig" (MapObjectConfig). It shows when one of its
/// activeTasks groups is wholly finished (or it has none), and inside one of the windows that the
/// pairs of showTasks / hideTasks give (from the show task's finish to the hide task's); a special
/// object shows only while an activity asks for it (specialActiveCount). Its look is the skin the
/// player chose for skinId, each skin a prefab of its own.
/// </summary>
public class MapObjectItem
{
    private const string SKIN_PATH = "Assets/Art/AbResources/Map/{0}/{1}_{2}.prefab";

    public string id;
    public bool special;
    public int specialActiveCount;
    public List<List<string>> activeTasks = new List<List<string>>();
    public List<string> showTasks = new List<string>();
    public List<string> hideTasks = new List<string>();
    public string areaId = string.Empty;
    public string skinId = string.Empty;
    public string clickAnim = string.Empty;
    public string clickPointId = string.Empty;
    public string clickSound = string.Empty;
    public string skinAnim = string.Empty;
    public bool isNoumenonObj;

    public MapObjectItem(string id_)
    {
        id = id_;
    }

    public bool IsActive(UserModel user)
    {
        if (special && specialActiveCount <= 0)
        {
            return false;
        }
        if (activeTasks.Count > 0 && !activeTasks.Exists(group => user.IsAllActive(group, null)))
        {
            return false;
        }
        int pairs = System.Math.Min(showTasks.Count, hideTasks.Count);
        if (pairs == 0)
        {
            return true;
        }
        for (int i = 0; i < pairs; i++)
        {
            if (user.IsActive(showTasks[i]) && (string.IsNullOrEmpty(hideTasks[i]) || !user.IsActive(hideTasks[i])))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>The skin the player shows: -1 while the object is not shown, 0 with no skins.</summary>
    public int Skin(UserModel user)
    {
        if (!IsActive(user))
        {
            return -1;
        }
        return string.IsNullOrEmpty(skinId) ? 0 : user.GetSkinStatus(skinId, true).CurrSkin;
    }

    public string SkinPath(int skin)
    {
        return string.Format(SKIN_PATH, areaId, id, skin);
    }

    /// <summary>The model prefab of a character's skin (CharactorModelPath).</summary>
    public string CharactorSkinPath(int skin)
    {
        return CharactorModelPath.Current.GetPath(id, skin);
    }

    public override string ToString()
    {
        return string.Format("[MapObjectItem] id = {0}, areaId = {1}, skinId = {2}, activeTasks = {3}, showTasks = {4}, hideTasks = {5}",
            id, areaId, skinId, activeTasks.Count, showTasks.Count, hideTasks.Count);
    }
}
