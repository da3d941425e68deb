/*
 * Holds one mail in the player's mailbox and builds it from four sources: server JSON, locally
 * stored JSON, the local mail config, and test or cheat input. The server and config builders
 * parse raw text into the protected _title and _content and stamp the receive time from the device
 * clock. SerializeToJson and DeserializeFromJson move the same raw fields to and from a JSON
 * dictionary for local storage. The mail type drives display: title and content translate language
 * keys for local types and build templated titles for social types. systemAwardItems derives
 * rewards from the attachment strings, or grants an Energy item for life mails.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

public class MailData
{
    /// <summary>
    /// Values are stored as integers under "type" and read back by a cast, so reordering or
    /// renumbering members changes the meaning of saved and server mails; LocalMail is -1, MtMail
    /// is 0, and the rest count up to GetTurnplateLife at 6.
    /// </summary>
    public enum EMailType
    {
        LocalMail = -1,
        MtMail,
        FriendRequest,
        ReceiveLive,
        AskForLive,
        BestFriendNotify,
        ImportantMesage,
        GetTurnplateLife
    }
    /// <summary>
    /// Read by content, title, IsLocalMail, HaveContent and systemAwardItems, so it decides how
    /// most other fields are shown.
    /// </summary>
    public EMailType mailType { get; protected set; }

    /// <summary>
    /// Unique id of mail.
    /// </summary>
    public string ID { get; protected set; }

    /// <summary>
    /// GameTreeId of the sender.
    /// </summary>
    public string FromUid { get; protected set; }

    ///<summary>
    ///naming wrong, actually it's gametreeid.
    /// </summary>
    public string FromFbId { get; protected set; }

    /// <summary>
    /// Name of the sender.
    /// </summary>
    public string FromName { get; protected set; }

    /// <summary>
    /// When the mail is sent.
    /// If mail is send from other server at first to our server, the field changed to the time when our server get it.
    /// It's a timestamp.
    /// </summary>
    public int SendTime { get; protected set; }

    /// <summary>
    /// When the mail is received on this device.
    /// It's a timestamp.
    /// </summary>
    public int receiveTime { get; protected set; }

    /// <summary>
    /// old . now use attachments
    /// Optional, attachement of mail.
    /// Format at R41: item_id; item_type; count.
    /// </summary>
    public string Attachment;

    /// <summary>
    /// Optional, attachement of mail.
    /// Format at R41: SystemAwardItemConfig id.
    /// </summary>
    public string Attachments;

    /// <summary>
    /// Optional, polaroid of user.
    /// </summary>
    public int AvatarId;

    /// <summary>
    /// Optional, title of mail.
    /// Format at R41: "title|content".
    /// </summary>
    protected string _title;

    /// <summary>
    /// Backing fields for maxNumInBox and maxNum; both are written to local JSON and reset to zero
    /// by the server builders.
    /// </summary>
    private int _maxNumInBox;

    /// <summary>
    /// Optional,indicates whether this is a MassEmail.
    /// Format:Indicates the number of times it can be displayed, if the field exists and value is not 0.For Example:if this Mail will be send for 50 users,so this number is 50
    /// </summary>
    public int maxNumInBox
    {
        get
        {
            return _maxNumInBox;
        }
        set
        {
            _maxNumInBox = value;
        }
    }
   
    private int _maxNum;
    /// <summary>
    /// Optional,indicates whether this is a MassEmail.
    /// Format:Indicates the number of times it can be displayed, if the field exists and value is not 0.
    /// </summary>
    public int maxNum
    {
        get
        {
            return _maxNum;
        }
        set
        {
            _maxNum = value;
        }
    }
    
    private string _content;
    /// <summary>
    /// Content of mail.
    /// Format at R41: "title|content".
    /// </summary>
    public string content
    {
        get
        {
            // For LocalMail the stored text is a language key that is translated on every read, so
            // the value follows the current language; contentLangKey gives the untranslated key.
            if (mailType == EMailType.LocalMail)
            {
                return LangConfig.Current.GetLangByKey(_content);
            }

            return _content;
        }

        protected set
        {
            _content = value;
        }
    }

    public string contentLangKey
    {
        get { return _content; }
    }

    /// <summary>
    /// These are the same two types that systemAwardItems turns into an Energy reward.
    /// </summary>
    public bool IsGetLifeMail()
    {
        return (mailType == EMailType.ReceiveLive) || (mailType == EMailType.GetTurnplateLife);
    }

    /// <summary>
    /// Optional, picture of mail.
    /// Maybe a list.
    /// </summary>
    public string[] urlList { get; protected set; }

    /// <summary>
    /// Optional, title of mail.
    /// Format : "title", 
    /// 
    /// if mailType is MtMail , title would be "titlt - content", call title use this
    /// </summary>
    public string title
    {
        get
        {
            // For the cn, zh and ja language codes, the sender's spaces become non-breaking spaces
            // before the swear-word filter runs, so the name is not broken across lines.
            string nameStr = FromName; 

            if (null != FromName)
            {
                if (LangConfig.Current.CurLangCode == "cn" || LangConfig.Current.CurLangCode == "zh" || LangConfig.Current.CurLangCode == "ja")       
                {
                    nameStr = nameStr.Replace(' ', '\u00A0');                 
                }            
            }

            string name = SwearWordsConfig.Current.SwearWordsFilter(nameStr);

            // Social and life types format a translated template with the filtered name as {0}.
            // LocalMail and GetTurnplateLife use _title as the template's language key. MtMail and
            // ImportantMesage fall to default and return the raw _title without the name.
            switch (mailType)
            {
                case EMailType.FriendRequest:
                    {
                        string textFormatStr = LangConfig.Current.GetLangByKey("Letter.FriendRequest");
                        return string.Format(textFormatStr, name);
                    }

                case EMailType.ReceiveLive:
                    {
                        string textFormatStr = LangConfig.Current.GetLangByKey("Letter.GiveLife");
                        return string.Format(textFormatStr, name);
                    }

                case EMailType.AskForLive:
                    {
                        string textFormatStr = LangConfig.Current.GetLangByKey("Letter.AskforLife");
                        return string.Format(textFormatStr, name);
                    }

                case EMailType.BestFriendNotify:
                    {
                        string textFormatStr = LangConfig.Current.GetLangByKey("Letter.addBestFriend");
                        return string.Format(textFormatStr, name);
                    }
                case EMailType.LocalMail:
                    {
                        string textFormatStr = LangConfig.Current.GetLangByKey(_title);
                        return string.Format(textFormatStr, name); ;
                    }

                case EMailType.GetTurnplateLife:
                    {
                        string textFormatStr = LangConfig.Current.GetLangByKey(_title);
                        return string.Format(textFormatStr, name);
                    }
                default:
                    return _title;
            }
        }
    }

    ///<summary>
    /// wheather this is a local mail
    /// 
    public bool IsLocalMail
    {
        get
        {
            // GetTurnplateLife counts as local alongside LocalMail; these are the two types whose
            // titles come from language keys.
            return (mailType == EMailType.LocalMail) || (mailType == EMailType.GetTurnplateLife);
        }
    }

    /// <summary>
    /// wheather this maill have content
    /// 
    public bool HaveContent
    {
        get { return mailType == EMailType.MtMail || mailType == EMailType.LocalMail || mailType == EMailType.ImportantMesage; }
    }

    /// <summary>
    /// Optional, system award attachment
    /// 
    public List<SystemAwardItem> systemAwardItems
    {
        get
        {
            // A new list is built on every read, so callers get fresh SystemAwardItem objects each
            // time.
            List<SystemAwardItem> itemList = new List<SystemAwardItem>();
            if (mailType == EMailType.ReceiveLive || mailType == EMailType.GetTurnplateLife)
            {
                // Life mails ignore their attachment strings and yield one Energy item tagged as
                // mail-sent.
                var e = new SystemAwardItem(SysteItemType.Energy, 0, 1);
                e.trackSource = TrackGotSource.MailSend;
                itemList.Add(e);
            }
            else
            {
                TrackGotSource tsource = TrackGotSource.none;
                switch (mailType)
                {
                    case EMailType.LocalMail: tsource = TrackGotSource.MailLocal; break;
                    case EMailType.MtMail: tsource = TrackGotSource.MailMt; break;
                    case EMailType.ImportantMesage: tsource = TrackGotSource.ImportantMsg; break;
                }

                // Only LocalMail, MtMail and ImportantMesage map to a source; the other types
                // return an empty list.
                if (tsource != TrackGotSource.none)
                {
                    // Attachments takes priority over the older Attachment field. It is split on
                    // commas and empty pieces are skipped, so "a,,b" yields two items. Attachment
                    // is used only when Attachments is null or empty.
                    if (!string.IsNullOrEmpty(Attachments))
                    {
                        string[] ret = Attachments.Split(',');
                        if (ret != null && ret.Length > 0)
                        {
                            for (int i = 0; i < ret.Length; ++i)
                            {
                                if (!string.IsNullOrEmpty(ret[i]))
                                    itemList.Add(new SystemAwardItem(ret[i], tsource));
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(Attachment))
                    {
                        itemList.Add(new SystemAwardItem(Attachment, tsource));
                    }
                }
            }

            return itemList;
        }
    }

    /// <summary>
    /// Defaults to true, so mails built without an explicit value count as unopened;
    /// CreateMailForCheat relies on this default.
    /// </summary>
    private bool _isNew = true;
    ///<summary>
    /// wheather mail is new mail,never open it
    /// </summary>
    public bool IsNew
    {
        get
        {
            return _isNew;
        }
        set
        {
            _isNew = value;
        }
    }

    protected MailData()
    {

    }

    /// <summary>
    /// Restores a mail from storage. isNew, avatarId, maxNum and maxNumInBox fall back to the
    /// current field values when missing. The raw _title and _content are read directly, so
    /// LocalMail keys stay keys, and the URL array is rebuilt at the same indexes as the stored
    /// list.
    /// </summary>
    public void DeserializeFromJson(QuabeRex.Utils.MTJSONObject curJson)
    {
        this.ID = curJson.GetString("id");
        this.FromUid = curJson.GetString("fromUid");
        this.FromFbId = curJson.GetString("fromfbId");
        this.FromName = curJson.GetString("name");
        this.SendTime = curJson.GetInt("sendTime");
        this.mailType = (EMailType)curJson.GetInt("type");
        this._title = curJson.GetString("title");
        this._content = curJson.GetString("content");
        this.Attachment = curJson.GetString("attachment");
        this.Attachments = curJson.GetString("attachments");
        this.AvatarId = curJson.GetInt("avatarId", this.AvatarId);
        this._isNew = curJson.GetBool("isNew", this._isNew);
        this._maxNum = curJson.GetInt("maxNum", this._maxNum);
        this._maxNumInBox = curJson.GetInt("maxNumInBox", this._maxNumInBox);
        {//urlList
            int i = 0;
            List<MTJSONObject> cstList = curJson.Get("urlList").list;
            this.urlList = new string[cstList.Count];
            for (i = cstList.Count - 1; i >= 0; --i)
            {
                this.urlList[i] = cstList[i].s;
            }
        }
        this.receiveTime = curJson.GetInt("receiveTime");
    }

    public QuabeRex.Utils.MTJSONObject SerializeToJson()
    {
        // Writes the raw fields, not the translated title or content, so DeserializeFromJson can
        // restore them. urlList is always written as a list, empty when null, so a round trip
        // yields a non-null array.
        QuabeRex.Utils.MTJSONObject ret = QuabeRex.Utils.MTJSONObject.CreateDict();

        ret.Set("id", this.ID);
        ret.Set("fromUid", this.FromUid);
        ret.Set("fromfbId", this.FromFbId);
        ret.Set("name", this.FromName);
        ret.Set("sendTime", this.SendTime);

        ret.Set("type", (int)this.mailType);
        ret.Set("sendTime", this.SendTime);
        ret.Set("title", this._title);
        ret.Set("content", this._content);
        ret.Set("attachment", this.Attachment);
        ret.Set("attachments", this.Attachments);
        ret.Set("sendTime", this.SendTime);
        ret.Set("avatarId", this.AvatarId);
        ret.Set("isNew", this._isNew);
        ret.Set("maxNum", this._maxNum);
        ret.Set("maxNumInBox", this._maxNumInBox);

        MTJSONObject urlJson = MTJSONObject.CreateList();
        if (this.urlList != null)
        {
            foreach (string str in this.urlList)
            {
                urlJson.Add(str);
            }
        }
        ret.Set("urlList", urlJson);
        ret.Set("receiveTime", this.receiveTime);
        return ret;
    }

    /// <summary>
    /// For creating mail data from json data received from server.
    /// </summary>
    /// <param name="JsonFromServer">Json from server.</param>
    public static MailData CreateMailFromServer(QuabeRex.Utils.MTJSONObject JsonFromServer)
    {
        // Uses the same newContent parsing as ImportantMessageData.CreateImportantMailFromServer,
        // except that the mail type comes from the JSON "type" value and no priority is read.
        MailData ret = new MailData();

        ret.ID = JsonFromServer.GetString("id");
        ret.FromUid = JsonFromServer.GetString("fromUid");
        ret.FromFbId = JsonFromServer.GetString("fromfbId");
        ret.FromName = JsonFromServer.GetString("name");
        ret.SendTime = JsonFromServer.GetInt("sendTime");

        // Set here, before the content += steps below, because those steps read back through the
        // type-dependent content getter.
        ret.mailType = (EMailType)JsonFromServer.GetInt("type");

        ret.Attachment = JsonFromServer.GetString("attachment");
        ret.Attachments = JsonFromServer.GetString("attachments");

        ret.AvatarId = JsonFromServer.GetInt("avatarId", ret.AvatarId);

        string newContent = JsonFromServer.GetString("newContent");
        if (newContent.Contains("|||"))
        {
            newContent = newContent.Replace("|||", "#||");
        }
        char[] titleSpliter = "||".ToCharArray();
        string[] subStrings = newContent.Split(new string[] { "||" }, System.StringSplitOptions.None);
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

        List<QuabeRex.Utils.MTJSONObject> urlJsonList = JsonFromServer.Get("urlList").list;
        if (urlJsonList != null)
        {
            int j = 0;
            ret.urlList = new string[urlJsonList.Count];
            for (j = urlJsonList.Count - 1; j >= 0; --j)
            {
                ret.urlList[j] = urlJsonList[j].s;
            }
        }

        // receiveTime is the device's UTC timestamp at parse time, not a server value. IsNew,
        // maxNum and maxNumInBox are reset whatever the JSON holds.
        ret.receiveTime = (int)TimeUtil.GetUTCTimestamp();

        ret.IsNew = true;
        ret.maxNum = 0;
        ret.maxNumInBox = 0;

        return ret;
    }

    /// <summary>
    /// For creating mail data from local json string.
    /// ie. load from PlayerPrefs.
    /// </summary>
    public static MailData CreateMailFromJson(QuabeRex.Utils.MTJSONObject JsonFromLocal)
    {
        MailData ret = new MailData();

        // Goes through DeserializeFromJson, so it expects JSON in the shape written by
        // SerializeToJson.
        ret.DeserializeFromJson(JsonFromLocal);

        return ret;
    }

    public static MailData CreateMailFromConfig(string _id, EMailType mType = EMailType.LocalMail)
    {
        QuabeRex.Utils.MTJSONObject mailItemData = LocalMailsConfig.Instance.GetLocalMailData(_id);

        // Returns null when the local mail config has no entry for the id.
        if (mailItemData == null)
        {
            return null;
        }

        MailData ret = new MailData();

        ret.ID = _id;

        // Every branch with two or more '|' parts takes part 0 as the title and part 1 as the
        // content and ignores the rest, e.g. "T|C|X" gives title "T" and content "C". A single
        // part is used as both title and content.
        string[] mainStrings = mailItemData.GetString("Content").Split('|');
        if (mainStrings.Length > 3)
        {
            ret._title = mainStrings[0];
            ret.content = mainStrings[1];
        }
        else if (mainStrings.Length > 2)
        {
            ret._title = mainStrings[0];
            ret.content = mainStrings[1];
        }
        else if (mainStrings.Length > 1)
        {
            ret._title = mainStrings[0];
            ret.content = mainStrings[1];
        }
        else if (mainStrings.Length > 0)
        {
            ret.content = mainStrings[0];
            ret._title = mainStrings[0];
        }

        // Both fields start as the full attachment string. When it lists more than one
        // comma-separated entry, Attachment keeps only the first, e.g. "a,b" leaves Attachments
        // "a,b" and Attachment "a"; systemAwardItems still reads Attachments first.
        ret.Attachments = mailItemData.GetString("Attachment");
        ret.Attachment = ret.Attachments;
        if (!string.IsNullOrEmpty(ret.Attachments))
        {
            string[] ret2 = ret.Attachments.Split(',');
            if (ret2 != null && ret2.Length > 1)
            {
                ret.Attachment = ret2[0];
            }
        }


        ret.maxNum = mailItemData.GetInt("maxNum");
        ret.maxNumInBox = mailItemData.GetInt("maxNumInBox");
        List<QuabeRex.Utils.MTJSONObject> urlJsonList = mailItemData.Get("Photo").list;
        if (urlJsonList != null)
        {
            int j = 0;
            ret.urlList = new string[urlJsonList.Count];
            for (j = urlJsonList.Count - 1; j >= 0; --j)
            {
                ret.urlList[j] = urlJsonList[j].s;
            }
        }


        // SendTime copies the local receive time. With the default LocalMail type, _title and
        // _content are language keys translated when read.
        ret.receiveTime = (int)TimeUtil.GetUTCTimestamp();
        ret.SendTime = ret.receiveTime;
        ret.mailType = mType;
        ret.IsNew = true;
        return ret;
    }

    #region 测试邮件
    /// <summary>
    /// Counter shared by test and cheat mails; each use increments it so their IDs stay distinct.
    /// </summary>
    static int testID = 1;
    public static MailData CreateMailForTest(EMailType type = EMailType.LocalMail)
    {
        MailData ret = new MailData();

        ret.ID = "TestMail_" + testID;
        ret._title = "mail_versionupdate_R43_Title";
        ret.content = "mail_versionupdate_R43_Content";
        ret.maxNum = 0;
        ret.maxNumInBox = 0;

        // Adding the counter gives test mails created in the same second different, increasing
        // timestamps.
        ret.receiveTime = (int)TimeUtil.GetUTCTimestamp() + testID;
        ret.SendTime = ret.receiveTime;
        ret.mailType = type;
        ret.IsNew = true;

        ret.Attachment = "6-0-1";
        ret.Attachments = "6-0-1,5-0-100,4-0-1,3-0-1,2-1-1,1-3-1"; // 测试大礼包

        ret.urlList = new string[1];
        ret.urlList[0] = "http://static.cdn.example/hop-mail-picture/ea1366f0-7077-11e9-a276-1b5b155dca67.png";

        testID++;

        return ret;
    }

    public static MailData CreateMailForCheat(EMailType type, string title, string content)
    {
        MailData ret = new MailData();
        ret.ID = "CheatMail_" + testID++;

        // Turns the two-character backslash-n sequence typed into the cheat input into real
        // newlines.
        content = content.Replace("\\n", "\n");
        ret._title = "[CheatMail] " + title;
        ret.content = content;
        ret.urlList = new string[2];
        ret.urlList[0] = "http://v1.qzone.cc/pic/201303/19/14/18/5148034b557ab512.jpg%21600x600.jpg";
        ret.urlList[1] = "http://img3.3lian.com/2013/c3/68/d/55.jpg";
        ret.receiveTime = (int)TimeUtil.GetUTCTimestamp();
        ret.SendTime = ret.receiveTime;
        ret.mailType = type;
        return ret;
    }
    #endregion
}
