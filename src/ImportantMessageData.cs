/*
 * Builds an important-message mail from a server JSON object, adding a priority to the fields
 * every mail carries. It reads the common fields and splits the newContent text into a title and a
 * body. It formats both through GameConfig and copies any picture URLs. It then stamps the local
 * receive time and marks the mail new. The parsing matches MailData.CreateMailFromServer, except
 * that the mail type is fixed here rather than read from the JSON.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

public class ImportantMessageData : MailData
{
    public int Priority = 0;
    public ImportantMessageData()
    {
    }

    public static MailData CreateImportantMailFromServer(QuabeRex.Utils.MTJSONObject JsonFromServer)
    {
        ImportantMessageData ret = new ImportantMessageData();
        ret.Priority = JsonFromServer.GetInt("priority");
        ret.ID = JsonFromServer.GetString("id");
        ret.FromUid = JsonFromServer.GetString("fromUid");
        ret.FromFbId = JsonFromServer.GetString("fromfbId");
        ret.FromName = JsonFromServer.GetString("name");
        ret.SendTime = JsonFromServer.GetInt("sendTime");
        // Set before the content steps below, because each += reads back through the content
        // getter, which checks mailType.
        ret.mailType = MailData.EMailType.ImportantMesage;

        ret.Attachment = JsonFromServer.GetString("attachment");
        ret.Attachments = JsonFromServer.GetString("attachments");

        ret.AvatarId = JsonFromServer.GetInt("avatarId", ret.AvatarId);

        //2018.11.21 check whether contains "||" in content. Because now content may contain "||"
        string newContent = JsonFromServer.GetString("newContent");
        // Turns "|||" into "#||" so the first section ends in '#' and is later split on '#'; e.g.
        // "Title|||Body" becomes ["Title#", "Body"], giving title "Title" and content "|Body".
        if (newContent.Contains("|||"))
        {
            newContent = newContent.Replace("|||", "#||");
        }

        char[] titleSpliter = "||".ToCharArray();
        string[] subStrings = newContent.Split(new string[] { "||" }, System.StringSplitOptions.None);
        // The first "||" section holds the title and body split by '|', or by '#' when that
        // section contains any '#'; with no separator the whole section becomes content and the
        // title is empty.
        string[] mainStrings = subStrings[0].Split('|');
        if (subStrings[0].Contains("#"))
        {
            mainStrings = subStrings[0].Split('#');
        }

        if (mainStrings.Length > 1)
        {
            ret._title = mainStrings[0];

            if (mainStrings[1].EndsWith("\n"))
            {
                ret.content += mainStrings[1].Substring(0, mainStrings[1].Length - 1);
            }
            else
            {
                ret.content += mainStrings[1];
            }
        }
        else
        {
            ret._title = string.Empty;

            if (mainStrings[0].EndsWith("\n"))
            {
                ret.content += mainStrings[0].Substring(0, mainStrings[0].Length - 1);
            }
            else
            {
                ret.content += mainStrings[0];
            }
        }

        // Each later section is appended after a '|' with one trailing newline dropped; e.g.
        // "Hi|Body\n||More\n" yields title "Hi" and content "Body|More".
        for (int i = 1; i < subStrings.Length; ++i)
        {
            if (subStrings[i].EndsWith("\n"))
            {
                ret.content += "|" + subStrings[i].Substring(0, subStrings[i].Length - 1);
            }
            else
            {
                ret.content += "|" + subStrings[i];
            }
        }

        ret._title = GameConfig.FormateString(ret._title);
        ret.content = GameConfig.FormateString(ret.content);

        List<MTJSONObject> urlJsonList = JsonFromServer.Get("urlList").list;
        if (urlJsonList != null)
        {
            int j = 0;
            ret.urlList = new string[urlJsonList.Count];
            for (j = urlJsonList.Count - 1; j >= 0; --j)
            {
                ret.urlList[j] = urlJsonList[j].s;
            }
        }

        ret.receiveTime = (int)TimeUtil.GetUTCTimestamp();

        ret.IsNew = true;
        ret.maxNum = 0;
        ret.maxNumInBox = 0;

        return ret;
    }
}
