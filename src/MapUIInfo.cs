/*
 * Hosts the map's tab bar and back button, shown or hidden as the environment status changes.
 * toggles, their UIElementEffects and mapUIs are parallel arrays matched by index, and
 * _activeIndex tracks the tab that is showing. A status event activates the panel only for
 * statuses owned by a child MapUIBase. Tab clicks either switch between children or hide the whole
 * panel. SetUIEventState lets child views block input and Escape.
 */
using CinemaDirector;
using QuabeRex;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapUIInfo : PopupPanel, UICacheInfo
{
    public UIElementEffect backButton;
    public Toggle[] toggles;
    public MapUIBase[] mapUIs;

    /// <summary>
    /// Filled in Awake from toggles, index for index.
    /// </summary>
    private UIElementEffect[] _toggleUIElementEffects;

    private int _activeIndex = -1;
    [SerializeField]
    Hitbox _uiEventBlocker;
    /// <summary>
    /// While set, Escape is consumed without action; Hide and SetUIEventState(false) set it.
    /// </summary>
    private bool _blockEscape = false;

    /// <summary>
    /// Statuses of the MapUIBase children found in Awake; decides whether this panel shows for a
    /// status.
    /// </summary>
    private HashSet<HopEnvStatus> mapUIStatus = new HashSet<HopEnvStatus>();

    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Box;
    }

    bool UICacheInfo.GlobalCache()
    {
        return false;
    }

    GameObject UICacheInfo.CacheGameObject()
    {
        return gameObject;
    }

    public static MapUIInfo Current
    {
        get
        {
            return Singleton<UIManager>.Instance.GetCacheGameObject<MapUIInfo>();
        }
    }

    /// <summary>
    /// Returns true while blocked, so the key is consumed with no action; otherwise defers to the
    /// base check and, if allowed, acts like the back button.
    /// </summary>
    public override bool CanEscape()
    {
        if(_blockEscape)
        {
            return true;
        }
        if(!(base.CanEscape()))
        {
            return false;
        }
        OnBackClick();
        return true;
    }

    public void OnButtonsValueChange(bool value)
    {
        // Only the toggle turning on is handled.
        if(!value)
        {
            return;
        }
        int index = 0;
        for (int i = 0; i < toggles.Length; ++i)
        {
            if (toggles[i].isOn)
            {
                index = i;
                toggles[i].graphic.gameObject.SetActive(true);
            }
            else
            {
                toggles[i].graphic.gameObject.SetActive(false);
            }
        }

        // Reselecting the active tab does nothing; this also ends the nested call made when a
        // selection is reverted below.
        if (index == _activeIndex)
            return;

        if(mapUIs[index].hopEnvStatus == HopEnvStatus.TimeLimitedDecorHousesList)
        {
            var hasMissingAssets = Singleton<AssetBundleManager>.Instance.HasMissingAssets(true,"timelimiteddecoractivitymoodtexture.ab");
            if(hasMissingAssets)
            {
                PopupPanelManager.Current.ShowResourcesDownloadBox();
                // When the time-limited decor bundle is missing, offers the download and reverts
                // to the previous tab.
                toggles[_activeIndex].isOn = true;
                toggles[_activeIndex].graphic.gameObject.SetActive(true);
                toggles[index].graphic.gameObject.SetActive(false);
                return;
            }
        }
        
        SoundManager.Instance.MapLevelButtonOn();
        // A status owned by this panel is handed over by the current child's Hide; any other
        // status hides the whole panel.
        if (mapUIStatus.Contains(mapUIs[index].hopEnvStatus))
        {
            mapUIs[_activeIndex].Hide(mapUIs[index].hopEnvStatus, string.Empty, CutsceneStartType.None);
            _activeIndex = index;
        }
        else
        {
            Hide(mapUIs[index].hopEnvStatus, string.Empty, CutsceneStartType.None);
        }
    }
    
    public void OnBackClick()
    {
        // Blocks input and Escape before hiding toward Normal.
        SetUIEventState(false);
        SoundManager.Instance.ButtonOff();
        Hide(HopEnvStatus.Normal, string.Empty, CutsceneStartType.None );
    }

    private void Show(HopEnvStatus status)
    {
        GameServerHelper.Instance.GetVisitCount();
        backButton.ShowAnim();
        for (int i = 0; i < toggles.Length; ++i)
        {
            // Only the toggle matching the status is turned on; the Social tab is visible only
            // while IsActive returns true for its entrance key.
            bool on = mapUIs[i].hopEnvStatus == status;

            if (on)
            {
                _activeIndex = i;
                toggles[i].gameObject.SetActive(true);
                toggles[i].graphic.gameObject.SetActive(true);
            }
            else
            {
                toggles[i].graphic.gameObject.SetActive(false);
                if (mapUIs[i].hopEnvStatus == HopEnvStatus.Social)
                {
                    toggles[i].gameObject.SetActive(QuabeRex.Singleton<GameManager>.Instance.User.IsActive("T_EntranceMeettheNeighbors"));
                }
            }
            toggles[i].isOn = on;
            _toggleUIElementEffects[i].ShowAnim();
        }

        UserInfo.Current.Show(userInfoParams);
    }

    public void Hide(HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        // Blocks Escape and hides user info, back button and tabs. The back button's hide duration
        // goes to the active child's Hide.
        _blockEscape = true;
        UserInfo.Current.Hide(userInfoParams);
        float ret = backButton.HideAnim();
       
        for (int i = 0; i < toggles.Length; ++i)
        {
            _toggleUIElementEffects[i].HideAnim();
        }

        mapUIs[_activeIndex].Hide(ret, status, cutscene, type);
    }

    protected override void Awake()
    {
        // A second instance fails to register in the UI cache and stops here, skipping base setup
        // and event registration.
        if(!Singleton<UIManager>.Instance.AddCacheGameObject<MapUIInfo>(this))
        {
            return;
        } 
        base.Awake();

        _toggleUIElementEffects = new UIElementEffect[toggles.Length];
        for (int i = 0; i < toggles.Length; ++i)
        {
            _toggleUIElementEffects[i] = toggles[i].GetComponent<UIElementEffect>();
        }

        var mapUI = gameObject.GetComponentsInChildren<MapUIBase>();
        for (int i = 0; i < mapUI.Length; ++i)
        {
            mapUIStatus.Add(mapUI[i].hopEnvStatus);
        }

        EventManager.RegisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
    }

    protected override void OnDestroy()
    {
        if(UserInfo.Current != null)
        {
            UserInfo.Current.Hide(userInfoParams);
        }
        EventManager.UnregisterEvent<HopEnvStatus>(HopEnvController.StatusUpdateEvent, OnHopEnvStatusChanged);
        base.OnDestroy();
    }

    public void OnHopEnvStatusChanged(HopEnvStatus status)
    {
        // The active flag of gameObject serves as state, so repeated events for the same side do
        // nothing.
        bool enable = mapUIStatus.Contains(status);
        if (gameObject.activeSelf == enable) return;
        gameObject.SetActive(enable);

        if (enable)
        {
            Show(status);
        }
        else
        {
            SetUserInfo(false);
        }
    }

    public void SetUIEventState(bool active)
    {
        // Passing false blocks: the hitbox starts catching raycasts and Escape is consumed.
        _uiEventBlocker.raycastTarget = !active;
        _blockEscape = !active;
    }
}
