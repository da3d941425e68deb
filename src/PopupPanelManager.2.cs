using UnityEngine;
using System;

public enum FriendActionType
{
    FriendInvite = 0,
    FriendRequest,
    GiftRequest,
    ThanksGift,
}

public class SendMessageInfo
{
    /// <summary>
    /// Returns a bool computed from the supplied parameter.
    /// </summary>
    public delegate bool OnExitEvent(object parameter);
    public OnExitEvent exitEvent;

    public System.Type backType;
    public object data;
    public FriendActionType actionType;
    public string type;

    /// <summary>
    /// The parameter order matches the field order; eEvent may be null, and nothing here checks it.
    /// </summary>
    public SendMessageInfo(System.Type backType_, object data_, FriendActionType actionType_, string type_, OnExitEvent eEvent)
    {
        backType = backType_;
        data = data_;
        actionType = actionType_;
        type = type_;

        exitEvent = eEvent;
    }
}
