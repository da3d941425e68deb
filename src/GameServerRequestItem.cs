/*
 * Describes a server request as a command and a JSON message. GetMessage adds the command name,
 * the current UTC time, the build version and a store label, then returns the combined JSON text.
 */
using QuabeRex.Utils;
using QuabeRex;
using UnityEngine;

[System.Serializable]
public class GameServerRequestBaseItem
{
    public GameServerRequestCmd cmd;
    public string message;
    

    public GameServerRequestBaseItem(GameServerRequestCmd cmd_, string message_)
    {
        cmd = cmd_;
        message = message_;
    }
}

public class GameServerRequestItem
{
    /// <summary>
    /// Signature for the result handler, which receives a return code, the request and the parsed
    /// response.
    /// </summary>
    public delegate void ItemRequestResult(int ret, GameServerRequestItem requstItem, MTJSONObject res);
    public ItemRequestResult callBack;
    public GameServerRequestBaseItem baseItem;

    public GameServerRequestItem(GameServerRequestBaseItem item)
    {
        baseItem = item;
    }

    public string GetMessage()
    {
        // The stored message is parsed again on every call, so the time added below is the time of
        // each call.
        MTJSONObject json = MTJSON.Deserialize(baseItem.message);
        json.Add("cmd", baseItem.cmd.ToString());
        json.Add("time", TimeUtil.GetUTCTimestamp().ToString());
        json.Add("buildVersion", Application.version);
        json.Add("store", Store());
        return json.ToString();
    }

    /// <summary>
    /// Always returns the same fixed label.
    /// </summary>
    public string Store()
    {
        return "GooglePlay";
    }
}
