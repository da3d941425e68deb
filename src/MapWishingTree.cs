/*
 * Shows a wishing tree whose skin and visible ribbons follow the tree's visit count. It picks a
 * config entry from the count, shows that entry's tree version as the skin, and enables ribbons up
 * to an index computed from the count. Refreshes come from a visit-count event, cutscene events
 * and a refresh event. On the player's own map with a new visitor, the newest ribbon is held back.
 * Once the whole tree is on screen, LateUpdate flies a ribbon to it and resets the model's count.
 */
using UnityEngine;
using QuabeRex.Utils;
using QuabeRex.Actions;
using CinemaDirector;
using Spine.Unity;
using QuabeRex;

public class MapWishingTree : MapEnviromentObject
{
    public const string WISHTREE_REFRUSH_EVENT = "WishingTree_ReFrush_Event";
    public WishingTreeModel.WishTreeType wishTreeType = WishingTreeModel.WishTreeType.House;
    public bool isInTutorial;


    public MapWishingTreeItem CurTree;

    protected Transform _targetRibbon;
    /// <summary>
    /// Set once the tree has been seen fully on screen. While it is true, LateUpdate skips the
    /// camera test and no ribbon flight starts.
    /// </summary>
    [SerializeField]
    private bool _treeIsTotalVisible = false;

    protected override void Awake()
    {
        base.Awake();
        EventManager.RegisterEvent<int>(WishingTreeModel.WISHING_TREE_TAPS_COUNT_CHANGE_EVENT, WishingTreeTapsCountChanged);
        EventManager.RegisterEvent(CutSceneSendEvent.CutSceneEvent_RefreshWishingTree.ToString(), Refresh);
        EventManager.RegisterEvent(CutSceneSendEvent.CutSceneEvent_ForShowDownTownSkin0.ToString(), ForShowSkin0);
        EventManager.RegisterEvent(CutSceneSendEvent.CutSceneEvent_ForEnableDownTownSkin0.ToString(), ForEnableSkin0);
        EventManager.RegisterEvent(WISHTREE_REFRUSH_EVENT, Refresh);
        EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnMapLoaded);
    }


    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.UnregisterEvent<int>(WishingTreeModel.WISHING_TREE_TAPS_COUNT_CHANGE_EVENT, WishingTreeTapsCountChanged);
        EventManager.UnregisterEvent(CutSceneSendEvent.CutSceneEvent_RefreshWishingTree.ToString(), Refresh);
        EventManager.UnregisterEvent(CutSceneSendEvent.CutSceneEvent_ForShowDownTownSkin0.ToString(), ForShowSkin0);
        EventManager.UnregisterEvent(CutSceneSendEvent.CutSceneEvent_ForEnableDownTownSkin0.ToString(), ForEnableSkin0);
        EventManager.UnregisterEvent(WISHTREE_REFRUSH_EVENT, Refresh);
        EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, OnMapLoaded);

    }

    private void WishingTreeTapsCountChanged(int visits)
    {
        ExecRefresh(visits);
    }

    public void Refresh()
    {

        if (MapManager.Current != null && MapManager.Current.User != null)
        {
            ExecRefresh(WishingTreeTapsCount());
        }
    }

    /// <summary>
    /// Only negative indexes reach the base. ExecRefresh and the cutscene handlers set skins by
    /// calling base.SetSkin directly.
    /// </summary>
    public override void SetSkin(int index)
    {
        if (index >= 0)
            return;
        base.SetSkin(index);
    }
    /// <summary>
    /// Selects skin 0 through the base, then deactivates that skin object, leaving it chosen but
    /// hidden until ForEnableSkin0 turns it on.
    /// </summary>
    private void ForShowSkin0()
    {

        base.SetSkin(0);

        Debug.Log("show skin 0");

        var go = this.GetSkin(0);
        if (go == null)
        {
            MTDebug.LogError("DowntownMapWishingTree get skin 0 failed ForShowSkin0");
            return;
        }

        go.gameObject.SetActive(false);

    }

    private void ForEnableSkin0()
    {

        Debug.Log("show skin 0");

        var go = this.GetSkin(0);
        if (go == null)
        {
            MTDebug.LogError("DowntownMapWishingTree get skin 0 failed ForEnableSkin0");
            return;
        }

        go.gameObject.SetActive(true);
    }

    /// <summary>
    /// Virtual so subclasses can supply the count; this version reads the current map user's visits
    /// for this tree type.
    /// </summary>
    protected virtual int WishingTreeTapsCount()
    {
        return MapManager.Current.User.GetDataModel<WishingTreeModel>().GetVisitsNum(wishTreeType);

    }

    protected WishingTreeConfig GetConfig()
    {
        return WishingTreeModel.GetWishingTreeConfig(wishTreeType);
    }

    /// <summary>
    /// Entering a map clears the flag so the on-screen check runs again.
    /// </summary>
    private void OnMapLoaded(bool changeScene)
    {
        _treeIsTotalVisible = false;
    }

    protected virtual void ExecRefresh(int tapsCount)
    {
        Debug.Log("ExecRefresh" + wishTreeType + tapsCount);

        if (MapManager.Current == null)
            return;

        // A non-negative cheat value replaces the real count and clears the visibility flag, so
        // the ribbon check can run again.
        if(CheatPanel.wishingTapsCount >=0)
        {
            tapsCount = CheatPanel.wishingTapsCount;
            _treeIsTotalVisible = false;
        }

        WishingTreeConfigItem curConfig = null;
        int curTreeVersion = 0;
        // Cleared on every refresh, so a pending flight is dropped unless this call sets a new
        // target.
        _targetRibbon = null;


        
        if (MapManager.Current.IsSelfMap())
        {
            // A locked tree re-applies its current skin and leaves its ribbons unchanged.
            if (!WishingTreeModel.IsUnlock(wishTreeType))
            {
                base.SetSkin(CurrentSkinIndex);
                return;
            }

            curConfig = this.GetConfig().GetCurTreeConfigItem(tapsCount);
            if (curConfig == null)
                return;

            curTreeVersion = curConfig.treeVersion;

            base.SetSkin(curConfig.treeVersion);

            CurTree = GetSkin(curTreeVersion).GetComponent<MapWishingTreeItem>();

            // The index grows by one for each tapsPerRibbon taps beyond minTaps, using integer
            // division, so tapsPerRibbon must be non-zero. Example: realRibbonCountMin 2, minTaps
            // 10, tapsPerRibbon 5 and 23 taps give 2 + 13/5 = 4.
            int curRibbonIndex = curConfig.realRibbonCountMin + (tapsCount - curConfig.minTaps) / curConfig.tapsPerRibbon;

            // With a new visitor, the ribbon at the new index becomes the flight target. Lowering
            // the index keeps that ribbon hidden until the flight reveals it.
            if (GameManager.Instance.User.GetDataModel<WishingTreeModel>().HasNewVisitorWishingTree(wishTreeType))
            {
                _targetRibbon = CurTree.GetRibbon(curRibbonIndex);
                curRibbonIndex--;
            }

            CurTree.SetFlyNodeVisiable(false);
            CurTree.SetRibbonIndex(curRibbonIndex);
        }
        else
        {
            // On another player's map, the unlock check uses that user, and no flight target is
            // ever set.
            if (!WishingTreeModel.IsUnlock(MapManager.Current.User, wishTreeType))
            {
                base.SetSkin(CurrentSkinIndex);
                return;
            }

            curConfig = this.GetConfig().GetCurTreeConfigItem(tapsCount);
            if (curConfig == null)
                return;

            curTreeVersion = curConfig.treeVersion;

            int curRibbonIndex = curConfig.realRibbonCountMin + (tapsCount - curConfig.minTaps) / curConfig.tapsPerRibbon;

            base.SetSkin(curConfig.treeVersion);

            CurTree = GetSkin(curTreeVersion).GetComponent<MapWishingTreeItem>();
            CurTree.SetFlyNodeVisiable(false);
            CurTree.SetRibbonIndex(curRibbonIndex);
        }

    }

    protected virtual void PlayRibbonAnimation()
    {

        // The target's child "Ribbon" sprite decides both the mirroring and the skin of the flying
        // ribbon.
        bool ribbonFliped = _targetRibbon.Find("Ribbon").GetComponent<SpriteRenderer>().flipX;
        CurTree.ResetFlyRibbonTrans(ribbonFliped);
        CurTree.ribbonNeadToShow = _targetRibbon.gameObject;
        CurTree.SetFlyRibbonAnimation(_targetRibbon.Find("Ribbon").GetComponent<SpriteRenderer>().sprite.name);

        CurTree.SetFlyNodeVisiable(true);

        CurveTemplate _flyCurve;
        _flyCurve = AssetUtility.CreateCurveTemplate("Sidai_flying");

        if (CurTree.flyNode == null)
        {
            MTDebug.LogError("flyNode为空！！curTree.name : " + CurTree.name);
            return;
        }

        _flyCurve.target = CurTree.flyNode;

        // The target is converted into the fly node's parent space, so the distances below are
        // offsets from the fly node's local position.
        Vector3 _endPos = _flyCurve.target.parent.InverseTransformPoint(_targetRibbon.position);

        _flyCurve.info.distanceX = _endPos.x - _flyCurve.target.localPosition.x;
        _flyCurve.info.distanceY = _endPos.y - _flyCurve.target.localPosition.y;
        _flyCurve.info.distanceZ = _endPos.z - _flyCurve.target.localPosition.z;
        _flyCurve.info.scaleX = 1;
        _flyCurve.info.scaleY = 1;
        _flyCurve.info.path = -1;

        // Ribbon angle minus 60 degrees, wrapped into (-180, 180]. Example: 10 gives -50, and 300
        // gives 240, which becomes -120.
        float wishRibbonClipboardAngle = _targetRibbon.Find("Ribbon").localRotation.eulerAngles.z - 60;

        wishRibbonClipboardAngle %= 360;
        wishRibbonClipboardAngle += 360;
        wishRibbonClipboardAngle %= 360;

        if (wishRibbonClipboardAngle > 180)
            wishRibbonClipboardAngle = wishRibbonClipboardAngle - 360;


        _flyCurve.info.rotationZ = (int)wishRibbonClipboardAngle;

        _flyCurve.isExecute = true;
        // When the flight ends, the fly node snaps onto the target, the held-back ribbon fades in
        // and the target is cleared. The callback returns early if any of these objects is gone.
        _flyCurve.endCallBack += () =>
        {
            
            if (_targetRibbon == null)
                return;

            if (CurTree == null)
                return;
           
            if (CurTree.ribbonNeadToShow == null)
                return;

            if (_flyCurve == null)
            {
                MTDebug.LogError("_flyCurve is null!");
                return;
            }
            if (_flyCurve.target == null)
                return;

            _flyCurve.target.position = _targetRibbon.position;

            CurTree.ShowRibbon();
            _targetRibbon = null;
        };
    }

    private void ResetAddCount()
    {
        GameManager.Instance.User.GetDataModel<WishingTreeModel>().ResetWishingTreeLastVisibleCount(this.wishTreeType);
    }


    private void LateUpdate()
    {
        if (!GameManager.Instance.IsActiveMapScene())
            return;

        if (this._treeIsTotalVisible)
            return;

        if (_targetRibbon == null)
            return;
        
        Camera cam = Camera.main;

        float height = cam.orthographicSize;
        // Half-width comes from the orthographic half-height and the screen aspect. For example,
        // size 5 on a 1920x1080 screen gives about 8.89.
        float width = height * Screen.width / Screen.height;
        float left = cam.transform.localPosition.x - width;
        float right = cam.transform.localPosition.x + width;
        float bottom = cam.transform.localPosition.y - height;
        float top = cam.transform.localPosition.y + height;

        // The tree is mapped into the camera's parent space so it shares coordinates with the
        // camera-local bounds above.
        Vector3 os = cam.transform.parent.InverseTransformPoint(this.CurTree.transform.position);

        // True only when the whole treeWidth by treeHeight box around the tree's position lies
        // strictly inside the view.
        _treeIsTotalVisible = 
            os.x - CurTree.treeWidth * 0.5f > left 
            && os.x + CurTree.treeWidth * 0.5f < right
            && os.y - CurTree.treeHeight * 0.5f > bottom
            && os.y + CurTree.treeHeight * 0.5f < top;

        // Runs once per visibility: the flag set above stops later frames until a map load or the
        // cheat count clears it.
        if (_treeIsTotalVisible)
        {
            this.PlayRibbonAnimation();
            this.ResetAddCount();
        }
    }




}
