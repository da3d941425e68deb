using System.Collections.Generic;
using QuabeRex;
using UnityEngine;

/// <summary>
/// The friends panel of the map (status Social): one row (MapUISocialItem) a friend, best friend
/// first; it is built again when shown and when the friend list changes. A cheat can show a number
/// of made-up friends instead (SetFakeFriendsCount; below 0 shows the real ones).
/// </summary>
public class MapUISocial : MapUIBase
{
    private static int _fakeFriendsCount = -1;

    [SerializeField]
    private MapUISocialItem _itemPrefab;
    [SerializeField]
    private Transform _content;

    private readonly List<MapUISocialItem> _items = new List<MapUISocialItem>();

    public static void SetFakeFriendsCount(int count)
    {
        _fakeFriendsCount = count;
    }

    protected override void Awake()
    {
        base.Awake();
        if (_itemPrefab != null)
        {
            _itemPrefab.gameObject.SetActive(false);
        }
        EventManager.RegisterEvent<UserModel>(UserModel.FRIEND_LIST_CHANGE_EVENT, OnFriendListChanged);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        EventManager.UnregisterEvent<UserModel>(UserModel.FRIEND_LIST_CHANGE_EVENT, OnFriendListChanged);
    }

    public override void Show()
    {
        base.Show();
        UpdateView();
    }

    /// <summary>Takes a removed friend's row out of the list.</summary>
    public void DeleteFriend(FriendModel model)
    {
        int index = _items.FindIndex(item => item.model == model);
        if (index < 0)
        {
            return;
        }
        Destroy(_items[index].gameObject);
        _items.RemoveAt(index);
        for (int i = 0; i < _items.Count; i++)
        {
            _items[i].index = i;
        }
    }

    private void OnFriendListChanged(UserModel user)
    {
        if (IsActive())
        {
            UpdateView();
        }
    }

    private void UpdateView()
    {
        foreach (var item in _items)
        {
            Destroy(item.gameObject);
        }
        _items.Clear();
        if (_itemPrefab == null)
        {
            return;
        }

        UserModel user = GameManager.Instance.User;
        List<FriendModel> friends;
        if (_fakeFriendsCount >= 0)
        {
            friends = new List<FriendModel>();
            for (int i = 0; i < _fakeFriendsCount; i++)
            {
                friends.Add(new FriendModel(user, "FakeFriend" + i));
            }
        }
        else
        {
            friends = user.GetFriendsByType(FriendActionType.None, FriendType.All);
        }

        for (int i = 0; i < friends.Count; i++)
        {
            MapUISocialItem item = Instantiate(_itemPrefab);
            item.transform.SetParent(_content != null ? _content : _itemPrefab.transform.parent, false);
            item.gameObject.SetActive(true);
            item.index = i;
            item.box = this;
            item.model = friends[i];
            item.UpdateUI();
            _items.Add(item);
        }
    }
}
