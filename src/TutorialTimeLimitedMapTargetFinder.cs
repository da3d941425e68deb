/*
 * Supplies tutorial paths that point at the active task indicator on the time-limited decor map.
 * Each accessor lazily builds and caches the indicator's full transform path from the scene root.
 * While no map controller or indicator exists, the cache stays empty and the next call retries.
 * Target and click target are the path itself, and the arrow sits under a child of it.
 */
using UnityEngine;
using QuabeRex;

public class TutorialTimeLimitedMapTargetFinder : TutorialTargetFinderBase
{

    /// <summary>
    /// Cached full hierarchy path of the indicator. Empty means not yet resolved.
    /// </summary>
    private string BasePath = string.Empty;

    private void InitPath()
    {
        TimeLimitedDecorHouseUserDataModel user = GameManager.Instance.User.GetDataModel<TimeLimitedDecorHouseUserDataModel>();
        TimeLimitedDecorHouseInfo houseInfo = user.GetHouseInfo(GameManager.Instance.User.CurrentMap.ToString());
        // A missing house entry is only logged, and resolution continues regardless.
        if (houseInfo == null)
        {
            MTDebug.LogError(string.Format("[TutorialTimeLimitedMapTargetFinder]当前地图{0}，在TimeLimitedDecorHouseUserDataModel里找不到对应的房间信息", GameManager.Instance.User.CurrentMap.ToString()));
        }

        if (TimeLimitedDecorMapController.Current == null)
        {
            BasePath = string.Empty;
            return;
        }

        TimeLimitedDecorMapIndicatorObject indicatorObj = TimeLimitedDecorMapController.Current.GetMostCheatActiveTaskIndicator();
        if (indicatorObj == null)
        {
            BasePath = string.Empty;
            return;
        }
        GameObject indicatorBaseObj = indicatorObj.gameObject;

        Transform tran = indicatorBaseObj.transform;
        string path = string.Empty;
        path = tran.name;
        // Walks up to the root, prepending each name: Root > Map > Indicator becomes
        // "Root/Map/Indicator".
        while (tran.parent != null)
        {
            tran = tran.parent;
            path = tran.name + "/" + path;
        }

        BasePath = path;
    }


    #region implemented abstract members of TutorialTargetFinderBase
  
    public override string ArrowPostionObjPath()
    {
        if (string.IsNullOrEmpty(BasePath))
        {
            InitPath();
        }

        // If resolution failed, this yields "/Content/ArrowPoint".
        return BasePath + "/" + "Content/ArrowPoint";
    }

    public override string ClickTargetPath()
    {
        if (string.IsNullOrEmpty(BasePath))
        {
            InitPath();
        }

        return BasePath;
    }

    public override string TargetPath ()
    {
        if (string.IsNullOrEmpty(BasePath))
        {
            InitPath();
        }

        return BasePath;
    }

    public override string[] UnvisibleTargetPaths ()
    {
        if (string.IsNullOrEmpty(BasePath))
        {
            InitPath();
        }

        // This still triggers resolution, although the returned list ignores the path.
        return new string[]
        {
        };
    }

    #endregion
}
