using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sends lives to friends or asks them for lives (SendMessageInfo's action): one item per friend,
/// all chosen at first; the send button works while any friend is chosen.
/// </summary>
public class SendMessageBox : PopupPanel
{
    [SerializeField]
    private SendMessageItem _itemTemplate;
    [SerializeField]
    private Transform _itemsRoot;
    [SerializeField]
    private Toggle _selectAll;
    [SerializeField]
    private Button _sendButton;

    private readonly List<SendMessageItem> _items = new List<SendMessageItem>();
    private SendMessageInfo _info;
    private bool _updatingSelectAll;

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _info = _popupPanelAnimInfo.data as SendMessageInfo;
        List<FriendModel> friends = GameManager.Instance.User.GetFriendsByType(FriendActionType.None, FriendType.All);
        while (_items.Count < friends.Count)
        {
            SendMessageItem item = Instantiate(_itemTemplate, _itemsRoot);
            item.box = this;
            _items.Add(item);
        }
        for (int i = 0; i < _items.Count; i++)
        {
            bool used = i < friends.Count;
            _items[i].gameObject.SetActive(used);
            if (used)
            {
                _items[i].info = new SendMessageItem.Info(i, friends[i], true);
            }
        }
        _itemTemplate.gameObject.SetActive(false);
        OnItemSelectedChanged();
    }

    public void OnItemSelectedChanged()
    {
        int chosen = SelectedFriends().Count;
        _updatingSelectAll = true;
        _selectAll.isOn = chosen > 0 && chosen == ActiveItemCount();
        _updatingSelectAll = false;
        _sendButton.interactable = chosen > 0;
    }

    public void OnSelectAll(bool value)
    {
        if (_updatingSelectAll)
        {
            return;
        }
        foreach (SendMessageItem item in _items)
        {
            if (item.gameObject.activeSelf)
            {
                item.SetSelected(value);
            }
        }
        OnItemSelectedChanged();
    }

    public void OnSend()
    {
        List<FriendModel> friends = SelectedFriends();
        if (friends.Count == 0)
        {
            return;
        }
        UserModel user = GameManager.Instance.User;
        if (_info.actionType == FriendActionType.Ask)
        {
            var ids = new List<string>();
            foreach (FriendModel friend in friends)
            {
                ids.Add(friend.Id);
            }
            GameServerHelper.Instance.CurrUserAskGift(user, ids);
        }
        else
        {
            GameServerHelper.Instance.CurrUserSendGift(user, friends);
        }
        PopupPanelManager.Current.HideSendMessageBox(this, _info, PopupPanelCloseType.OK);
    }

    public void OnClose()
    {
        PopupPanelManager.Current.HideSendMessageBox(this, _info, PopupPanelCloseType.Close);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClose();
        return true;
    }

    private List<FriendModel> SelectedFriends()
    {
        var result = new List<FriendModel>();
        foreach (SendMessageItem item in _items)
        {
            if (item.gameObject.activeSelf && item.info != null && item.info.selected && item.info.friendModel != null)
            {
                result.Add(item.info.friendModel);
            }
        }
        return result;
    }

    private int ActiveItemCount()
    {
        int count = 0;
        foreach (SendMessageItem item in _items)
        {
            if (item.gameObject.activeSelf)
            {
                count++;
            }
        }
        return count;
    }
}
