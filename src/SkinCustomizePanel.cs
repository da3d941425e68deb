using System;
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

/// <summary>
/// The panel where the player picks the look of a map object (id: its skin id). It lists the
/// skins to pick from (those owned; every skin of a time-limited decor object), shows the picked
/// one on the map's objects of that skin at once, and on confirm keeps it as the player's skin
/// (the decor activity keeps it itself through confirmCallback); cancel puts the old look back.
/// Either way the panel closes and sends UpdateEditerSkinEvent with no id, so the map leaves its
/// edit mode.
/// </summary>
public class SkinCustomizePanel : ContentUIBase<SkinCustomizePanel>
{
    /// <summary>(object skin id, what opened the panel, skin index to select, whether cancel is allowed).</summary>
    public const string UpdateEditerSkinEvent = "SkinCustomizePanel.UpdateEditerSkinEvent";

    [SerializeField]
    private SkinChoiceItem _itemPrefab;
    [SerializeField]
    private Transform _itemParent;
    [SerializeField]
    private GameObject _cancelButton;

    public Action cancelCallbcak;
    public Action<int, bool> confirmCallback;

    private readonly List<SkinChoiceItem> _items = new List<SkinChoiceItem>();
    private readonly List<int> _itemIndexes = new List<int>();
    private string _id = string.Empty;
    private SkinCustomizePanelEntry _entry;
    private bool _allowCancel;
    private int _originIndex;
    private int _selectedIndex = -1;
    private bool _isNewSkin;

    public void Show(string id, bool allowCancel, SkinCustomizePanelEntry entry, int selectedIndex)
    {
        _id = id;
        _entry = entry;
        _allowCancel = allowCancel;
        if (_cancelButton != null)
        {
            _cancelButton.SetActive(allowCancel);
        }
        SkinStatus status = MapManager.Current.User.GetSkinStatus(id, true);
        _originIndex = status.CurrSkin;
        FillItems(status);
        base.Show();

        int index = _itemIndexes.Contains(selectedIndex) ? selectedIndex : _originIndex;
        _isNewSkin = status.IsNewUnlockSkin(index);
        Select(index);
        Track(true, false);
    }

    public void SelectItem(SkinChoiceItem item)
    {
        int i = _items.IndexOf(item);
        if (i >= 0)
        {
            Select(_itemIndexes[i]);
        }
    }

    public void MoveToSkin(int skinIndex)
    {
        if (_itemIndexes.Contains(skinIndex))
        {
            Select(skinIndex);
        }
    }

    public void OnConfirmClick()
    {
        if (!IsShow)
        {
            return;
        }
        if (_entry != SkinCustomizePanelEntry.TimeLimitedDecorActivity)
        {
            MapManager.Current.User.GetSkinStatus(_id, true).CurrSkin = _selectedIndex;
        }
        Track(false, _selectedIndex != _originIndex);
        Action<int, bool> callback = confirmCallback;
        int selected = _selectedIndex;
        bool allowCancel = _allowCancel;
        Close();
        if (callback != null)
        {
            callback(selected, allowCancel);
        }
    }

    public void OnCancelClick()
    {
        if (!IsShow || !_allowCancel)
        {
            return;
        }
        if (_entry != SkinCustomizePanelEntry.TimeLimitedDecorActivity)
        {
            ShowOnMap(_originIndex);
        }
        Track(false, false);
        Action callback = cancelCallbcak;
        Close();
        if (callback != null)
        {
            callback();
        }
    }

    private void Close()
    {
        cancelCallbcak = null;
        confirmCallback = null;
        Hide();
        EventManager.ExecuteEvent<string, SkinCustomizePanelEntry, int, bool>(UpdateEditerSkinEvent, string.Empty, _entry, -1, true);
    }

    private void FillItems(SkinStatus status)
    {
        foreach (var item in _items)
        {
            if (item != _itemPrefab)
            {
                Destroy(item.gameObject);
            }
        }
        _items.Clear();
        _itemIndexes.Clear();
        if (_itemPrefab != null)
        {
            _itemPrefab.gameObject.SetActive(false);
        }

        Dictionary<int, SkinInfoItem> infos = SkinConfig.Current.GetSkinInfoItemsBySkinID(_id);
        if (infos == null)
        {
            return;
        }
        var indexes = new List<int>(infos.Keys);
        indexes.Sort();
        foreach (int index in indexes)
        {
            if (_entry != SkinCustomizePanelEntry.TimeLimitedDecorActivity && !status.IsOwnSkin(index))
            {
                continue;
            }
            SkinChoiceItem item = Instantiate(_itemPrefab);
            item.transform.SetParent(_itemParent != null ? _itemParent : _itemPrefab.transform.parent, false);
            item.gameObject.SetActive(true);
            item.icon.sprite = AssetUtility.CreateEditorViewIcon(infos[index].editorIcon);
            item.UpdateItem(this, status, infos[index]);
            _items.Add(item);
            _itemIndexes.Add(index);
        }
    }

    private void Select(int skinIndex)
    {
        _selectedIndex = skinIndex;
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].UpdateSelected(_itemIndexes[i] == skinIndex);
        }
        if (_entry != SkinCustomizePanelEntry.TimeLimitedDecorActivity)
        {
            ShowOnMap(skinIndex);
        }
    }

    /// <summary>Shows the skin on every map object that wears this skin id.</summary>
    private void ShowOnMap(int skinIndex)
    {
        SkinItem skinItem = SkinConfig.Current.GetSkinItem(_id);
        if (skinItem == null || MapManager.Current == null)
        {
            return;
        }
        foreach (string objId in skinItem.objs)
        {
            MapEnviromentObject obj = MapManager.Current.GetMapEnviromentObject(objId);
            if (obj != null)
            {
                obj.SetSkin(skinIndex);
            }
        }
    }

    private void Track(bool isShow, bool changed)
    {
        LogEventHelper.Instance.TrackSkinCustomize(_id, _entry, _items.Count, _selectedIndex, _isNewSkin, changed, isShow, string.Join(",", _itemIndexes.ConvertAll(i => i.ToString()).ToArray()));
    }
}
