using UnityEngine;
public class MessageInfo
{
	//好友icon相关信息的model
	public FriendModel friendModel;
	//好友的唯一ID
	public string id;
	//发送 还是 领取 如果是领取 是领取礼物还是领取命
	public FriendActionType actionType;
	//发送命[report： sendLife，recieveLife ],发送礼物，如果是发送礼物，则此处填礼物种类，如果是领取，则是领取的命[report: Life]，领取的礼物【report:陈设 or 家具的种类】
	public string type;
	//报表需要使用 时间戳
	public int time;

	/// <summary>
	/// This overload leaves friendModel null, so readers must not assume the icon model is present.
	/// </summary>
	public MessageInfo(string id_, FriendActionType actionType_, string type_, int time_)
	{
		id = id_;
		actionType = actionType_;
		type = type_;
		time = time_;
	}

	/// <summary>
	/// Use when the friend's icon data is at hand; otherwise fields match the shorter constructor.
	/// </summary>
	public MessageInfo(FriendModel friendModel_, string id_, FriendActionType actionType_, string type_, int time_)
	{
		friendModel = friendModel_;
		id = id_;
		actionType = actionType_;
		type = type_;
		time = time_;
	}
}
