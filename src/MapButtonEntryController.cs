/*
 * Routes map button entries to a left or right container by type and keeps them in sync with
 * events. It publishes itself as Instance, registers for environment status, overlay changes and
 * ON_ENTRY_STAGE_CHANGED, and at Awake creates entries for the current activities and promotions.
 * Entry requests go through OnEntryStageChanged, which creates, refreshes or destroys an entry and
 * re-sorts its container. Status and overlay events only ask both containers to re-check whether
 * they may show.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;
using UnityEngine;

public class MapButtonEntryController : MonoBehaviour
{
    public const string ON_ENTRY_STAGE_CHANGED = "ON_ENTRY_STAGE_CHANGED";

    [SerializeField]
    private MapButtonEntryContainer _leftContainer;

    [SerializeField]
    private MapButtonEntryContainer _rightContainer;

    public static MapButtonEntryController Instance { get; private set; }

    /// <summary>
    /// Sort key for MapButtonEntry.CompareTo, lower first. Strict subclasses of PromotionEntry or
    /// ActivityEntry get 0 and every other type gets 1, so in the right container a promotion
    /// button sorts above the download status entry.
    /// </summary>
    public static int GetEntryOrderValue(Type type)
    {
        if (type.IsSubclassOf(typeof(PromotionEntry)))
        {
            return 0;
        }
        if (type.IsSubclassOf(typeof(ActivityEntry)))
        {
            return 0;
        }
        if (type == typeof(HopUIDownloadStatusBoxEntry))
        {
            return 1;
        }
        return 1;
    }

    /// <summary>
    /// Acts on the codes from TryGenerateEntry: 0 re-sorts to give the new entry a row, 2 refreshes
    /// the existing entry's view, and 1 does nothing. Showing with a null or empty prefab path does
    /// nothing; hiding destroys the entry and re-sorts.
    /// </summary>
    public void OnEntryStageChanged(Type entryType, bool isShow, string prefabPath = null)
    {
        if (entryType == null)
        {
            return;
        }
        var container = GetContainer(entryType);
        if (isShow)
        {
            if (!string.IsNullOrEmpty(prefabPath))
            {
                int result = container.TryGenerateEntry(entryType, prefabPath);
                if (result == 0)
                {
                    container.SortIconList();
                }
                else if (result == 2)
                {
                    container.GetEntry(entryType).UpdateView();
                }
            }
        }
        else
        {
            if (container.TryDestroyEntry(entryType))
            {
                container.SortIconList();
            }
        }
    }

    public MapButtonEntry GetEntry(Type entryType)
    {
        var container = GetContainer(entryType);
        return container.GetEntry(entryType);
    }

    void Awake()
    {
        // Handlers are registered before InitIcons; a later instance overwrites Instance.
        Instance = this;
        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        EventManager.RegisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, UpdateShowState);
        EventManager.RegisterEvent<Type, bool, string>(ON_ENTRY_STAGE_CHANGED, OnEntryStageChanged);
        InitIcons();
    }

    void OnDestroy()
    {
        // Removes the same three handlers registered in Awake and clears Instance.
        Instance = null;
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        EventManager.UnregisterEvent(UIBoxOverlay.UIBoxOverlayInfoChangedEvent, UpdateShowState);
        EventManager.UnregisterEvent<Type, bool, string>(ON_ENTRY_STAGE_CHANGED, OnEntryStageChanged);
    }

    private void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        UpdateShowState();
    }

    private void UpdateShowState()
    {
        _leftContainer.UpdateShowState();
        _rightContainer.UpdateShowState();
    }

    /// <summary>
    /// Promotion types, including PromotionEntry itself, and the download status entry go right;
    /// activity types and all other types go left.
    /// </summary>
    private MapButtonEntryContainer GetContainer(Type entryType)
    {
        if (entryType.IsSubclassOf(typeof(PromotionEntry)) || entryType == typeof(PromotionEntry))
        {
            return _rightContainer;
        }
        if (entryType.IsSubclassOf(typeof(ActivityEntry)) || entryType == typeof(ActivityEntry))
        {
            return _leftContainer;
        }
        if (entryType == typeof(HopUIDownloadStatusBoxEntry))
        {
            return _rightContainer;
        }
        return _leftContainer;
    }

    #region GenerateIcons

    private void InitIcons()
    {
        GenerateActivityIcons();
        GeneratePromotionIcons();
    }

    private void GenerateActivityIcons()
    {
        var activityControllerList = GetActivityControllers();

        if (activityControllerList == null || activityControllerList.Count == 0)
        {
            return;
        }

        var container = GetContainer(typeof(ActivityEntry));
        foreach (var activityController in activityControllerList)
        {
            // Only activities flagged to show on the map, with the Map entry type, a type and a
            // prefab path, get an entry.
            if (activityController.GetIsCanShowMapEntry() && activityController.GetActivityEntryType() == ActivityEntryType.Map
                && activityController.GetEntryType != null && !string.IsNullOrEmpty(activityController.GetEntryPrefabPath))
            {
                container.TryGenerateEntry(activityController.GetEntryType, activityController.GetEntryPrefabPath);
            }
        }
        // Sorting once after the loop assigns rows to all new entries together.
        container.SortIconList();
    }

    private List<ActivityController> GetActivityControllers()
    {
        return ActivityManager.Instance.GetOrderAllControllers();
    }

    private void GeneratePromotionIcons()
    {
        List<IPromotion> promotionList = GetPromotions();
        if (promotionList == null || promotionList.Count == 0)
        {
            return;
        }

        var container = GetContainer(typeof(PromotionEntry));
        foreach (var promotion in promotionList)
        {
            if (promotion.CanShow && promotion.MapButtonType != null && !string.IsNullOrEmpty(promotion.MapButtonPath))
            {
                container.TryGenerateEntry(promotion.MapButtonType, promotion.MapButtonPath);
            }
        }
        container.SortIconList();
    }

    private List<IPromotion> GetPromotions()
    {
        return PromotionManager.Instance.promotions;
    }

    #endregion
}
