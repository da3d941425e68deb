using System;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// When the game server holds a copy of the player's data that is further on than this device's,
/// the player chooses which copy to keep. The server's copy waits in a cache until the choice can be
/// shown (CanShowUserSyncChooseBox); a server copy the player turned down is not offered again.
/// </summary>
public class UserSyncChooseBox : PopupPanel
{
    private const string REFUSED_KEY = "UserSyncChooseBox.refused";

    private static MTJSONObject _cacheServerJS;

    [SerializeField]
    private Text _localLevel;
    [SerializeField]
    private Text _localCash;
    [SerializeField]
    private Text _localStars;
    [SerializeField]
    private Text _serverLevel;
    [SerializeField]
    private Text _serverCash;
    [SerializeField]
    private Text _serverStars;

    private UserSyncChooseBoxData _data;

    public static void UpdateCacheServerJS(MTJSONObject serverJS)
    {
        _cacheServerJS = serverJS;
    }

    /// <summary>
    /// Forgets the cached server copy and the copies turned down.
    /// </summary>
    public static void ResetData()
    {
        _cacheServerJS = null;
        PlayerPrefs.DeleteKey(REFUSED_KEY);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// False for a server copy the player has already turned down.
    /// </summary>
    public static bool CheckCanSync(int serverLevel, int serverCash, int serverStars)
    {
        return PlayerPrefs.GetString(REFUSED_KEY, string.Empty) != StateKey(serverLevel, serverCash, serverStars);
    }

    /// <summary>
    /// Shows the choice when a server copy is cached and not turned down; false when there is none.
    /// </summary>
    public static bool CanShowUserSyncChooseBox(Action<bool> onChooseFinish)
    {
        if (_cacheServerJS == null)
        {
            return false;
        }
        UserModel user = GameManager.Instance.User;
        var data = new UserSyncChooseBoxData();
        data.localLevel = user.CurrMaxLevel + 1;
        data.localCash = user.Cash;
        data.localStars = user.StarInfo.Star;
        MTJSONObject level = _cacheServerJS.Get("levelStatus");
        data.serverLevel = level == null ? 1 : level.GetInt("level", 1);
        data.serverCash = _cacheServerJS.GetInt("cash", 0);
        data.serverStars = _cacheServerJS.GetInt("star", 0);
        if (!CheckCanSync(data.serverLevel, data.serverCash, data.serverStars))
        {
            _cacheServerJS = null;
            return false;
        }
        data.serverData = _cacheServerJS;
        data.onChooseFinish = onChooseFinish;
        PopupPanelManager.Current.ShowUserSyncChooseBox(data);
        return true;
    }

    private static string StateKey(int level, int cash, int stars)
    {
        return level + "_" + cash + "_" + stars;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _data = _popupPanelAnimInfo.data as UserSyncChooseBoxData;
        _localLevel.text = _data.localLevel.ToString();
        _localCash.text = _data.localCash.ToString();
        _localStars.text = _data.localStars.ToString();
        _serverLevel.text = _data.serverLevel.ToString();
        _serverCash.text = _data.serverCash.ToString();
        _serverStars.text = _data.serverStars.ToString();
    }

    public void OnChooseLocal()
    {
        PlayerPrefs.SetString(REFUSED_KEY, StateKey(_data.serverLevel, _data.serverCash, _data.serverStars));
        PlayerPrefs.Save();
        Finish(false);
    }

    /// <summary>
    /// The server's copy is asked to be confirmed first (UserSyncConfirmBox).
    /// </summary>
    public void OnChooseServer()
    {
        PopupPanelManager.Current.ShowUserSyncConfirmBox(this);
    }

    /// <summary>
    /// The server's copy replaces this device's.
    /// </summary>
    public void ConfirmChooseServer()
    {
        GameManager.Instance.User.OverrideWithServerData(_data.serverData);
        GameManager.Instance.SaveData();
        Finish(true);
    }

    private void Finish(bool chooseServer)
    {
        _cacheServerJS = null;
        PopupPanelManager.Current.HideUserSyncChooseBox(this);
        if (_data.onChooseFinish != null)
        {
            _data.onChooseFinish(chooseServer);
        }
    }

    public override bool CanEscape()
    {
        return false;
    }
}
