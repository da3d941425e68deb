/*
 * Keeps the player's mails in one in-memory list sorted newest-first by send time. The mails come
 * from config, from server responses and from saved JSON, and every insert and removal is mirrored
 * into the mailbox panel when it is open. Server mails are fetched through RequestMailList. The
 * questAll flag it stores tells both response callbacks whether to drop local copies of mails the
 * server no longer lists, and lastServerMailTime, raised whenever a non-local mail is added, is
 * the cursor for incremental fetches. Accepting or refusing goes through DealMail, which grants
 * awards and raises the accept event before RemoveMail takes each mail out, tracks it and raises
 * MailUpdateEvent. SerializeToJson saves only local mails, plus the read-ID lists, receive counts
 * and important-message show counts, so refetched server mails keep their read state and config
 * limits survive restarts.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;
using UnityEngine;

public class MailManager
{
    /// <summary>
    /// Reason codes passed to RemoveMail. OverTime is tracked as an expired mail; every other value
    /// goes to the handle-tracking call as its integer value, together with how long the mail was
    /// held.
    /// </summary>
    public enum RemoveMailType
    {
        HandleAccept,    //处理接受
        HandleRemove,    //处理拒绝
        OverTime,        //超时
        DelFriend,       //添加好友
        MailBoxCountFull,//邮件信箱内容数量达到最大值
    }

    private static MailManager _current;
    /// <summary>
    /// Created on the first read of current. The constructor also subscribes to task-finish events,
    /// so task-triggered local mails only arrive once the manager exists.
    /// </summary>
    public static MailManager current
    {
        get
        {
            if (_current == null)
            {
                _current = new MailManager();
            }
            return _current;
        }
    }

    /// <summary>
    /// IDs already popped up by CheckImportantMsg. Unlike _importantMsgShowNum, this list is not
    /// written by SerializeToJson and Clear leaves it untouched, so it only lasts while the
    /// singleton lives.
    /// </summary>
    public List<string> hasShowImportantMsgs;

    /// <summary>
    /// Per-ID pop-up count for important messages. CheckImportantMsg stops offering an ID once its
    /// count reaches 2, the counts are saved, and RequestImportantMsgCallBack drops IDs the server
    /// no longer returns.
    /// </summary>
    private Dictionary<string, int> _importantMsgShowNum;

    #region event names

    public static List<string> PhotoUrlChangedMails = new List<string> { "LocalMails_2", "LocalMails_3" };
    public const string MailUpdateEvent = "MailUpdateEvent"; //邮箱信件变动事件
    public const string MailBoxOpenEvent = "MailBoxOpenEvent";//通知打开邮箱事件
    public const string MailBoxCloseEvent = "MailBoxCloseEvent";//通知离开邮箱事件
    #endregion

    public bool canShowMsg = true;  //判断是否打开本地信件，由于侧边菜单当打开信件的时候笑脸的状态需要变化

    /// <summary>
    /// Largest SendTime among non-local mails added so far. RequestMailList(false) sends it so only
    /// newer server mails are fetched, and Clear resets it to 0.
    /// </summary>
    private int lastServerMailTime = 0;
    /// <summary>
    /// Current UTC timestamp from TimeUtil cast to int. It is used for the mailbox open time and to
    /// measure how long a handled mail sat since its receiveTime.
    /// </summary>
    private int localTime
    {
        get
        {
            return (int)TimeUtil.GetUTCTimestamp(true);
        }
    }

    /// <summary>
    /// The task-finish handler registered here stays subscribed for the life of the singleton.
    /// </summary>
    private MailManager() {
        MailDatas = new List<MailData>();
        MailGotNum = new Dictionary<string, int>();
        EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, HandleTaskFinished);
    }
    //存储本地信件
    private List<MailData> MailDatas;
    //记录获取信件的次数
    private Dictionary<string, int> MailGotNum;

    /// <summary>
    /// IDs of read non-local, non-important mails, rebuilt by UpdateHasMailIDList and saved. Server
    /// mails themselves are not saved, so these restore IsNew=false when the same mails are fetched
    /// again.
    /// </summary>
    private List<string> _hasReadMailIds;
    /// <summary>
    /// Same role as _hasReadMailIds, but only for important messages, rebuilt by
    /// UpdateHasReadImportantMailIDList.
    /// </summary>
    private List<string> _hasReadImportantIds;
    private int _lastOpenMailBoxTime; //邮箱上次打开的时间

    //游戏大版本更新邮件
    public string GameVersion;

    #region 邮箱客户端表现 

    private MailBoxUI mailBoxUI
    {
        get { return MailBoxUI.current; }
    }
    private MailLetterPaper mailLetterPaper
    {
        get { return MailLetterPaper.current; }
    }

    /// <summary>
    /// The mailbox counts as shown whenever MailBoxUI.current is non-null. Every UI call in this
    /// class checks this first, so data changes still work with the panel closed.
    /// </summary>
    private bool MailBoxIsShow
    {
        get { return mailBoxUI != null; }
    }

    /// <summary>
    /// The letter paper counts as shown when MailLetterPaper.current is non-null;
    /// CheckVersionUpdate returns false while it is.
    /// </summary>
    private bool MailPaperIsShow
    {
        get { return mailLetterPaper != null; }
    }

    #endregion
    #region  接口功能

    #region 数据相关
    /// <summary>
    /// 打开mailBox，记录上次打开时间
    /// </summary>
    public void UpdateLastOpenMailBoxTime()
    {
        // The time is stored before MailBoxOpenEvent is raised, so listeners calling IsNewDay
        // already see the new time.
        _lastOpenMailBoxTime = localTime;
        EventManager.ExecuteEvent(MailBoxOpenEvent);
    }

    public bool IsNewDay()
    {
        // Compares with the open time stored by UpdateLastOpenMailBoxTime, which is also saved and
        // restored, so the check carries across restarts.
        return TimeManager.IsCrossDayLocal(_lastOpenMailBoxTime);
    }

    /// <summary>
    /// 信件是否存在
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool HasMail(string id)
    {
        if (MailDatas == null || MailDatas.Count == 0)
        {
            return false;
        }

        foreach (MailData md in MailDatas)
        {
            if (md.ID == id)
            {
                return true;
            }
        }
        return false;
    }

    public int MailCount 
    {
        get 
        {
            return MailDatas.Count;
        }
    }
    #endregion

    #region 整理信件
    /// <summary>
    /// 获取指定信件已领取过次数
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public int HasGotMailNum(string id)
    {
        // Counts come from AddGotMailNum and are saved as MailGotNum. They are not lowered when a
        // mail is removed, so they count receipts, not mails currently in the box.
        if (MailGotNum == null || !MailGotNum.ContainsKey(id))
        {
            return 0;
        }
        return MailGotNum[id];
    }

    /// <summary>
    /// Called by AddLocalMail after each successful add; the first call for an id stores 1.
    /// </summary>
    public void AddGotMailNum(string id)
    {
        if (MailGotNum == null)
        {
            MailGotNum = new Dictionary<string, int>();
        }
        if (MailGotNum.ContainsKey(id))
        {
            MailGotNum[id]++;
        }
        else
        {
            MailGotNum.Add(id, 1);
        }
    }

    //获取邮件
    public MailData GetMailData(string mailId)
    {
        // Scans from the end, so when an ID occurs more than once the oldest copy is returned,
        // since the list is newest-first.
        for (int i = MailDatas.Count - 1; i >= 0; i--)
        {
            var md = MailDatas[i];
            if (md.ID == mailId)
            {
                return md;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns every copy of the ID, oldest first because the scan runs from the end. A null or
    /// empty ID gives an empty list, and AddLocalMail compares the count with maxNumInBox.
    /// </summary>
    public List<MailData> GetMailListWithId(string mailId)
    {
        var tempList = new List<MailData>();
        if (string.IsNullOrEmpty(mailId))
        {
            return tempList;
        }

        for (int i = MailDatas.Count - 1; i >= 0; i--)
        {
            var md = MailDatas[i];
            if (md != null && md.ID == mailId)
            {
                tempList.Add(md);
            }
        }
        return tempList;
    }

    public List<MailData> GetMailListByType(MailBoxUI.TabType type)
    {
        var tempList = new List<MailData>();
        // The result keeps MailDatas' newest-first order; a tab value not handled by the switch
        // adds nothing and yields an empty list.
        for (int i = 0; i < MailDatas.Count; i++)
        {
            switch (type)
            {
                case MailBoxUI.TabType.All:
                    tempList.Add(MailDatas[i]);
                    break;
                // Gift is chosen by IsGetLifeMail rather than by mail type, the same test used by
                // GetAllGiftMailNum and GetAcceptAllGift.
                case MailBoxUI.TabType.Gift:
                    if (MailDatas[i].IsGetLifeMail())
                    {
                        tempList.Add(MailDatas[i]);
                    }
                    break;
                case MailBoxUI.TabType.GiftRequest:
                    if (MailDatas[i].mailType == MailData.EMailType.AskForLive)
                    {
                        tempList.Add(MailDatas[i]);
                    }
                    break;
                case MailBoxUI.TabType.FriendRequest:
                    if (MailDatas[i].mailType == MailData.EMailType.FriendRequest || MailDatas[i].mailType == MailData.EMailType.BestFriendNotify)
                    {
                        tempList.Add(MailDatas[i]);
                    }
                    break;
                case MailBoxUI.TabType.Other:
                    if (MailDatas[i].mailType == MailData.EMailType.MtMail || MailDatas[i].mailType == MailData.EMailType.LocalMail)
                    {
                        tempList.Add(MailDatas[i]);
                    }
                    break;
                case MailBoxUI.TabType.ImportantMsg:
                    if (MailDatas[i].mailType == MailData.EMailType.ImportantMesage)
                    {
                        tempList.Add(MailDatas[i]);
                    }
                    break;
            }
        }
        return tempList;
    }

    public bool CheckHasNewMail()
    {
        if (MailDatas == null)
        {
            return false;
        }
        for (var i = 0; i < MailDatas.Count; i++)
        {
            if (MailDatas[i].IsNew)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Collects IDs for the All tab's accept-all. Every AskForLive mail is included with no limit,
    /// while gift mails are taken only while the acceptLive budget lasts, in list order. Example:
    /// budget 2 with gift mails G1, G2, G3 and one request R yields R, G1 and G2 in list order, and
    /// G3 stays in the box.
    /// </summary>
    public List<string> GetAcceptAll(int acceptLive)
    {
        var ids = new List<string>();
        foreach (var mailData in MailDatas)
        {
            if (mailData.mailType == MailData.EMailType.AskForLive)
            {
                ids.Add(mailData.ID);
            }
            else if (acceptLive > 0 && mailData.IsGetLifeMail())
            {
                ids.Add(mailData.ID);
                acceptLive--;
            }
        }
        return ids;
    }

    /// <summary>
    /// Counts every gift mail regardless of energy. AcceptAll compares this with the budget to
    /// decide whether to show the energy-full alert.
    /// </summary>
    public int GetAllGiftMailNum()
    {
        var num = 0;
        foreach (var mailData in MailDatas)
        {
            if (mailData.IsGetLifeMail())
            {
                num++;
            }
        }
        return num;
    }

    /// <summary>
    /// Request mails cost no energy, so every AskForLive mail is returned.
    /// </summary>
    public List<string> GetAcceptAllGiftRequest()
    {
        var ids = new List<string>();
        foreach (var mailData in MailDatas)
        {
            if (mailData.mailType == MailData.EMailType.AskForLive)
            {
                ids.Add(mailData.ID);
            }
        }
        return ids;
    }

    /// <summary>
    /// Same budget rule as GetAcceptAll, but only gift mails are collected. For example, budget 0
    /// returns an empty list.
    /// </summary>
    public List<string> GetAcceptAllGift(int acceptLive)
    {
        List<string> ids = new List<string>();
        foreach (var mailData in MailDatas)
        {
            if (acceptLive > 0 && mailData.IsGetLifeMail())
            {
                ids.Add(mailData.ID);
                acceptLive--;
            }
        }
        return ids;
    }

    /// <summary>
    /// Returns true when the update letter for the current build should still be offered. Before
    /// the unlock task is finished, GameVersion is forced to the current build, which makes the
    /// final comparison false. A build already in the user's VersionRewardsList also syncs
    /// GameVersion and returns false. Otherwise the result is true when the stored version is null
    /// or differs, and no letter paper is open.
    /// </summary>
    public bool CheckVersionUpdate()
    {
        //这个版本还在未解锁前随便写的一个假版本号，为了防止未解锁前做此任务会下发service版本号需要替换
        if (!IsUnLock())
        {
            GameVersion = CommonConfig.GameVersion;
        }

        if (GameManager.Instance.User.VersionRewardsList.Contains(CommonConfig.GameVersion))
        {
            GameVersion = CommonConfig.GameVersion;
            return false;
        }
        return (GameVersion == null || GameVersion != CommonConfig.GameVersion) && !MailPaperIsShow;
    }

    #endregion
    #endregion

    #region 重要消息处理

    /// <summary>
    /// Picks one important message to pop up. It skips IDs already shown while the singleton lives
    /// and IDs shown twice in total, then keeps the smallest Priority. The comparison is strict, so
    /// a tie keeps the earlier, newer entry. The winner is recorded in both the session list and
    /// the count, so the next call returns another message or null.
    /// </summary>
    public ImportantMessageData CheckImportantMsg()
    {
        if (hasShowImportantMsgs == null)
        {
            hasShowImportantMsgs = new List<string>();
        }
        if (_importantMsgShowNum == null)
        {
            _importantMsgShowNum = new Dictionary<string, int>();
        }
        ImportantMessageData result = null;
        for (int i = 0; i < MailDatas.Count; i++)
        {
            if (hasShowImportantMsgs.Contains(MailDatas[i].ID))
            {
                continue;
            }
            //当前邮箱内tab为重要消息已经弹出过两次的情况
            if (_importantMsgShowNum.ContainsKey(MailDatas[i].ID) && _importantMsgShowNum[MailDatas[i].ID] >= 2)
            {
                continue;
            }
            if (MailDatas[i].mailType == MailData.EMailType.ImportantMesage)
            {
                // A mail typed ImportantMesage that is not an ImportantMessageData instance is
                // skipped.
                var importantMd = MailDatas[i] as ImportantMessageData;
                if (importantMd != null)
                {
                    if (result == null)
                    {
                        result = importantMd;
                    }
                    else if (importantMd.Priority < result.Priority)
                    {
                        result = importantMd;
                    }
                }
            }
        }

        if (result != null)
        {
            hasShowImportantMsgs.Add(result.ID);
            if (!_importantMsgShowNum.ContainsKey(result.ID))
            {
                _importantMsgShowNum.Add(result.ID, 1);
            }
            else
            {
                _importantMsgShowNum[result.ID]++;
            }
        }
        return result;
    }

    #endregion

    #region 增删信件

    /// <summary>
    /// add新邮件并且增加已领取邮件次数
    /// </summary>
    /// <param name="mailId"></param>
    /// <param name="eType"></param>
    /// <returns></returns>
    public MailData AddLocalMail(string mailId, MailData.EMailType eType=MailData.EMailType.LocalMail)
    {
        // Builds a mail from config and applies two limits. maxNum caps how many times the id can
        // ever be received: when reached, it returns null without adding. maxNumInBox caps copies
        // in the box by first removing the oldest copy. Example: maxNumInBox 2 with two copies
        // present removes one, leaving one old copy plus the new one. A null result means no
        // config for the id or the lifetime cap was hit.
        var md = MailData.CreateMailFromConfig(mailId, eType);
        if (md != null && md.maxNum > 0)
        {
            var hasGotNum = HasGotMailNum(mailId);
            if (hasGotNum >= md.maxNum)
            {
                return null;
            }
        }
        if (md != null && md.maxNumInBox > 0)
        {
            var listMail = GetMailListWithId(mailId);
            if (listMail.Count >= md.maxNumInBox)
            {
                // Removes a single copy per call, the one RemoveMail finds first from the end.
                RemoveMail(mailId,RemoveMailType.MailBoxCountFull);//删除最久的联系人信件
            }
        }
        if (md != null)
        {
            // The receive count rises only after an actual add, so a missing config never counts.
            AddMail(md);
            AddGotMailNum(mailId);
        }
        return md;
    }

    /// <summary>
    /// Keeps MailDatas sorted by SendTime descending and returns the index used, which the UI needs
    /// to place the row. The new mail goes before the first entry with a strictly smaller SendTime,
    /// so it lands after existing equal times. Example: [50,30,10] with a new 30 checks 50, then
    /// 30, both not smaller, then 10 at index 2, giving [50,30,30,10] and returning 2.
    /// </summary>
    int InsertMail(MailData data)
    {
        if (MailDatas.Count == 0)
        {
            MailDatas.Add(data);
            return 0;
        }
        int index = 0;
        // The bound is <= Count so that one extra pass handles the append when no entry is older.
        for (int i = 0; i <= MailDatas.Count; i++)
        {
            var tempI = i;
            if(tempI == MailDatas.Count)
            {
               MailDatas.Add(data);
               index = tempI;
               break;
            }

            if (MailDatas[tempI].SendTime < data.SendTime)
            {
                MailDatas.Insert(tempI, data);
                index = tempI;
                break;
            }
        }
        return index;
    }

    /// <summary>
    /// Inserts each mail and mirrors it into the open mailbox at once, because each index only
    /// holds until the next insert shifts the list. The accept-all state is refreshed once at the
    /// end.
    /// </summary>
    private void InsertMail(IList<MailData> dataList)
    {
        foreach (var mailData in dataList)
        {
            var index = InsertMail(mailData);
            if (MailBoxIsShow)
            {
                mailBoxUI.InsertMail(index, mailData);
            }

        }
        CheckAcceptAll();
    }
    /// <summary>
    /// Adds one mail with its UI row, advances lastServerMailTime for server mails, raises
    /// MailUpdateEvent and tracks the receipt. A null argument is ignored.
    /// </summary>
    public void AddMail(MailData mailData)
    {
        if (mailData == null) return;

        //按时间倒序插入
        var index = InsertMail(mailData);

        if (!mailData.IsLocalMail && mailData.SendTime > lastServerMailTime)
        {
            lastServerMailTime = mailData.SendTime;
        }

        if (MailBoxIsShow)
        {
            mailBoxUI.InsertMail(index, mailData);
            CheckAcceptAll();
        }

        NotifyUpdate();
        Tracker.Instance.TrackReceivedMail(mailData);
    }

    /// <summary>
    /// Adds a batch with a single MailUpdateEvent. noTrack skips receipt tracking, which
    /// DeserializeFromJson uses when restoring saved mails; a null or empty list does nothing.
    /// </summary>
    public void AddMails(IList<MailData> mailDatas, bool noTrack = false)
    {
        if (mailDatas == null || mailDatas.Count == 0) return;

        InsertMail(mailDatas);  //按时间倒序插入

        for (int i = 0; i < mailDatas.Count; i++)
        {
            if (!mailDatas[i].IsLocalMail && mailDatas[i].SendTime > lastServerMailTime)
            {
                lastServerMailTime = mailDatas[i].SendTime;
            }
        }
        NotifyUpdate();
        if (!noTrack)
        {
            Tracker.Instance.TrackReceivedMail(mailDatas);
        }
    }

    /// <summary>
    /// Removes the last entry with the ID, which is the oldest copy, reports it to Tracker and the
    /// open mailbox, then raises MailUpdateEvent. It returns false and changes nothing when the ID
    /// is absent. Tracking reads MailDatas[index], so it must run before RemoveAt.
    /// </summary>
    public bool RemoveMail(string mailId, RemoveMailType type)
    {
        int index = -1;
        for (int i = MailDatas.Count - 1; i >= 0; i--)
        {
            if (MailDatas[i].ID == mailId)
            {
                index = i;
                break;
            }
        }

        if (index == -1)
        {
            return false;
        }
        if (type == RemoveMailType.OverTime)
        {
            Tracker.Instance.TrackPastMail(MailDatas[index]);
        }
        else
        {
            // The held time is localTime minus receiveTime; for example, receiveTime 1000 handled
            // at 1600 reports 600.
            Tracker.Instance.TrackHandleMail(MailDatas[index], (int)type, localTime - MailDatas[index].receiveTime);
        }
        MailDatas.RemoveAt(index);
        if (MailBoxIsShow)
        {
            mailBoxUI.RemoveMail(mailId);
            CheckAcceptAll();
        }

        NotifyUpdate();
        return true;
    }

    //选中当前聊天对象
    public void SetActiveItem(string MailID)
    {
        // Only scrolls when the mailbox panel is open; otherwise the call has no effect.
        if (MailBoxIsShow)
        {
            mailBoxUI.ScrollToItem(MailID);
        }
    }

    /// <summary>
    /// Asks the open mailbox to re-evaluate its accept-all state after the mail set changes.
    /// </summary>
    void CheckAcceptAll()
    {
        if (MailBoxIsShow)
        {
            mailBoxUI.CheckAcceptAllState();
        }
    }

    /// <summary>
    /// Raised by DealMail with the accepted IDs, after awards are granted and before the mails are
    /// removed.
    /// </summary>
    public const string MAIL_ACCEPT_EVENT = "MAIL_ACCEPT_EVENT";
    #endregion

    #region 接收信件

    /// <summary>
    /// 接收信件 
    /// </summary>
    /// <param name="id"></param>
    public void Accept(string id)
    {
        // Marks the mail read and refreshes the matching read-ID list before any early return, so
        // even a mail blocked by full energy stops counting as new. With full energy, a gift mail,
        // or a system, local or important mail whose only award is energy, shows the alert and
        // stays in the box. Otherwise a mail with content opens the letter paper, and one without
        // is claimed at once.
        MailData md = GetMailData(id);//需要检测需要显示信件内容，还是直接领取
        if (md == null)
        {
            return;
        }
        UserModel user = GameManager.Instance.User;
        md.IsNew = false;
        if (md.mailType == MailData.EMailType.ImportantMesage)
        {
            UpdateHasReadImportantMailIDList();
        }
        else
        {
            UpdateHasMailIDList();
        }

        if (user.EnergyStatus.IsFull)
        {
            //领取活力时直接弹tip
            if (md.IsGetLifeMail())
            {
                ShowFullEnergyAllert();
                return;
            }
            //其他无文本要领取体力时弹tip
            if (md.mailType == MailData.EMailType.MtMail || md.mailType == MailData.EMailType.LocalMail || md.mailType == MailData.EMailType.ImportantMesage)
            {
                // Fires only for exactly one award item of type Energy; a mail with several awards
                // goes through.
                var awardItems = md.systemAwardItems;
                if (awardItems.Count == 1 && awardItems[0].type == SysteItemType.Energy)
                {
                    ShowFullEnergyAllert();
                    return;
                }
            }
        }

        if (md.HaveContent) //有正文，打开看正文
        {
            ShowMailLetterPaper(md,false);
        }
        else //无正文
            Claim(md);
    }

    /// <summary>
    /// Shows the localized energy-full alert; used by Accept and AcceptAll.
    /// </summary>
    void ShowFullEnergyAllert()
    {
        var info = new AlertInfo();
        info.content = LangConfig.Current.GetLangByKey("common.liveIsFull");
        PopupPanelManager.Current.ShowAlert(PopupPanelType.Alert_EnergyFull, info, AlertType.Close);
    }

    /// <summary>
    /// Processes the mail locally first through DealMail, which grants awards, raises the event and
    /// removes the mail. Then, for server mails only, it tells the server: important messages
    /// through ClaimImportantMsg, others through ReplyMail. Null is ignored.
    /// </summary>
    public void Claim(MailData md)
    {
        if (md == null)
        {
            return;
        }
        DealMail(true, md.ID);
        if (!md.IsLocalMail)  //不是本地邮件
        {
            if (md.mailType == MailData.EMailType.ImportantMesage)
            {
                GameServerHelper.Instance.ClaimImportantMsg(md.ID);
            }
            else
            {
                GameServerHelper.Instance.ReplyMail(true, md.ID);
            }
        }
    }
    /// <summary>
    /// Accepts in bulk by the mailbox's current tab, so mailBoxUI must be open. The gift budget is
    /// the missing energy, MaxEnergy minus Energy, set to 0 while unlimited energy time remains.
    /// Example: Max 5 and Energy 3 give 2; with 4 gift mails, two are accepted and the alert shows
    /// because 4 &gt; 2. Tabs other than All, Gift and GiftRequest do nothing.
    /// </summary>
    public void AcceptAll()
    {
        switch (mailBoxUI.CurrentTab)
        {
            case MailBoxUI.TabType.All:
                var acceptLive = GameManager.Instance.User.EnergyStatus.MaxEnergy - GameManager.Instance.User.EnergyStatus.Energy;
                if (GameManager.Instance.User.EnergyStatus.UnLimitEnergyRemainTime > 0)
                {
                    acceptLive = 0;
                }
                var appIds = GetAcceptAll(acceptLive);
                var maxAccept = GetAllGiftMailNum();
                if (maxAccept > acceptLive)
                {
                    ShowFullEnergyAllert();
                }
                if (appIds.Count > 0)
                {
                    var ids = appIds.ToArray();
                    DealMail(true, ids);
                    // The same ID array is handled locally first and then sent to the server in
                    // one reply.
                    GameServerHelper.Instance.ReplyMail(true, ids);
                }
                break;
            case MailBoxUI.TabType.Gift:
                var acceptGiftLive = GameManager.Instance.User.EnergyStatus.MaxEnergy - GameManager.Instance.User.EnergyStatus.Energy;
                if (GameManager.Instance.User.EnergyStatus.UnLimitEnergyRemainTime > 0)
                {
                    acceptGiftLive = 0;
                }
                var appGiftIds = GetAcceptAllGift(acceptGiftLive);
                var maxGift = GetAllGiftMailNum();
                if (maxGift > acceptGiftLive)
                {
                    ShowFullEnergyAllert();
                }
                if (appGiftIds.Count > 0)
                {
                    var ids = appGiftIds.ToArray();
                    DealMail(true, ids);
                    GameServerHelper.Instance.ReplyMail(true, ids);
                }
                break;
            case MailBoxUI.TabType.GiftRequest:
                var appGiftRequestIds = GetAcceptAllGiftRequest();
                if (appGiftRequestIds.Count > 0)
                {
                    var ids = appGiftRequestIds.ToArray();
                    DealMail(true, ids);
                    GameServerHelper.Instance.ReplyMail(true, ids);
                }
                break;
        }
    }
    #endregion

    #region 拒绝信件

    /// <summary>
    /// 拒绝信件 
    /// </summary>
    /// <param name="id"></param>
    public void Refuse(string id)
    {
       // Removes the mail through DealMail without granting anything. Unlike Claim, the refusal is
       // sent to the server regardless of IsLocalMail.
       DealMail(false, id);
       GameServerHelper.Instance.ReplyMail(false, id);
    }

    #endregion

    //处理服务器下发信件，默认全部为空，适用于玩家点击领取或者打开信箱领取
    private void DealMail(bool accept, params string[] ids)
    {
        //领取成功
        if (accept)
        {
            // On accept, awards are gathered while the mails are still in the list, because
            // GetMailData only finds present mails; removal comes after. Mails with more than one
            // award item are left out of the combined list, and the collected items are granted in
            // one GetAward call. If any accepted mail was a friend request, the friend list is
            // requested again, passing 1f as the delay.
            var ifGetFriend = false;   //只处理领取信件的情况
            var appraiseItems = new List<SystemAwardItem>();
            for (int i = ids.Length - 1; i >= 0; i--)
            {
                MailData md = GetMailData(ids[i]);
                if (md.mailType == MailData.EMailType.FriendRequest)
                {
                    ifGetFriend = true;
                }
                var systemAwardItems = md.systemAwardItems;
                if (systemAwardItems.Count > 1)
                {
                    continue;
                }
                foreach (var systemAwardItem in systemAwardItems)
                {
                    appraiseItems.Add(systemAwardItem);
                }
            }
            GameManager.Instance.User.GetAward(appraiseItems);
            EventManager.ExecuteEvent<string[]>(MAIL_ACCEPT_EVENT, ids);
            if (ifGetFriend)
            {
                GameServerHelper.Instance.GetFriendListDelay(1f);
            }
        }
        // Removal runs for both accept and refuse, tracked as HandleAccept or HandleRemove, and
        // the mailbox closes once no mail is left.
        for (int i = ids.Length - 1; i >= 0; i--)
        {
            RemoveMail(ids[i], accept ? RemoveMailType.HandleAccept : RemoveMailType.HandleRemove);
        }
        if (MailCount == 0)
        {
            HideMailBoxUI();
        }
    }


    /// <summary>
    /// 主要是处理添加好友，再对方是好友请求的时候删除对应的信件内容
    /// </summary>
    /// <param name="uid"></param>
    public void DelFriendsMail(string uid) 
    {
        // IDs are collected first because RemoveMail changes MailDatas, which cannot be done while
        // iterating it. Every mail from that sender is removed, whatever its type.
        var ids = new List<string>();
        for (int i = 0; i < MailDatas.Count; i++)
        {
            if (MailDatas[i].FromUid == uid)
            {
                ids.Add(MailDatas[i].ID);
            }
        }
        for (var i = ids.Count - 1; i >= 0; i--)
        {
            RemoveMail(ids[i], RemoveMailType.DelFriend);
        }
    }

    #region 网络请求回调
    /// <summary>
    /// Handles the getMailList response; other commands are ignored. With questAll set, local
    /// copies of non-local, non-important mails missing from the response are removed and tracked
    /// as expired, while important messages are left to RequestImportantMsgCallBack. Mails not
    /// already present are then added in one batch, taking IsNew=false when their ID is in the
    /// saved read list, and the read list is rebuilt from the box.
    /// </summary>
    public void RequestCallBack(int ret, GameServerRequestItem Request, MTJSONObject res)
    {
        GameServerRequestCmd cmd = Request.baseItem.cmd;
        switch (cmd)
        {
            case GameServerRequestCmd.getMailList:
                MTJSONObject mailArray = res.Get("mailList");
                var list = mailArray.list;
                var mailDatas = new MailData[list.Count];
                // The array is filled from the end, but each slot keeps its index from the
                // response, so response order is kept.
                for (int i = list.Count - 1; i >= 0; i--)
                {
                    var mail = MailData.CreateMailFromServer(list[i]);
                    mailDatas[i] = mail;
                }
                if (questAll)
                {
                    //当拉取所有信件并且本地有服务器下发的信件而服务器已经删除该信件时删除本地信件
                    var removeIds = new List<string>();
                    foreach (var md in MailDatas)
                    {
                        if (md.IsLocalMail)
                        {
                            continue;
                        }
                        var found = false;
                        foreach (var mailData in mailDatas)
                        {
                            if (md.ID == mailData.ID)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (!found && md.mailType != MailData.EMailType.ImportantMesage)
                        {
                            removeIds.Add(md.ID);
                        }
                    }
                    foreach (var id in removeIds)
                    {
                        RemoveMail(id, RemoveMailType.OverTime);
                    }
                }
                //把之前本地不含有的信件添加进去
                var toAddList = new List<MailData>();
                foreach (var md in mailDatas)
                {
                    var contain = false;
                    foreach (var data in MailDatas)
                    {
                        if (data.ID == md.ID)
                        {
                            contain = true;
                            break;
                        }
                    }
                    if (!contain)
                    {
                        toAddList.Add(md);
                        if (_hasReadMailIds != null && _hasReadMailIds.Contains(md.ID))
                        {
                            md.IsNew = false;
                        }
                    }
                }
                AddMails(toAddList);
                // Rebuilding drops IDs of mails no longer in the box, so the saved read list holds
                // only present mails.
                UpdateHasMailIDList();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handles the important-message response. It drops show counts for IDs the server no longer
    /// returns, and on a full fetch removes local important messages missing from the response. It
    /// then adds unseen ones with their read state restored from the important read list.
    /// </summary>
    public void RequestImportantMsgCallBack(int ret, GameServerRequestItem Request, MTJSONObject res)
    {
        MTJSONObject messageArray = res.Get("messages");
        var listMessages = messageArray.list;
        var mailDatas = new MailData[listMessages.Count];
        var ids = new List<string>();
        for (var i = listMessages.Count - 1; i >= 0; i--)
        {
            var mail = ImportantMessageData.CreateImportantMailFromServer(listMessages[i]);
            mailDatas[i] = mail;
            ids.Add(mailDatas[i].ID);
        }

        if (_importantMsgShowNum != null)
        {
            var removeKeys = new List<string>();
            var dictEnum = _importantMsgShowNum.GetEnumerator();
            while (dictEnum.MoveNext())
            {
                if (!ids.Contains(dictEnum.Current.Key))
                {
                    removeKeys.Add(dictEnum.Current.Key);
                }
            }
            // Keys are removed after the enumeration finishes, because changing a Dictionary while
            // enumerating it throws.
            for (var i = 0; i < removeKeys.Count; i++)
            {
                _importantMsgShowNum.Remove(removeKeys[i]);
            }
        }
        //当拉取所有信件并且本地有服务器下发的信件而服务器已经删除该信件时删除本地信件
        if (questAll)
        {
            var removeIds = new List<string>();
            foreach (var md in MailDatas)
            {
                if (md.IsLocalMail)
                {
                    continue;
                }
                var found = false;
                foreach (var mailData in mailDatas)
                {
                    if (md.ID == mailData.ID)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found && (md.mailType == MailData.EMailType.ImportantMesage))
                {
                    removeIds.Add(md.ID);
                }
            }
            foreach (var id in removeIds)
            {
                RemoveMail(id, RemoveMailType.OverTime);
            }
        }
        //把之前本地不含有的信件添加进去
        var toAddList = new List<MailData>();
        foreach (var md in mailDatas)
        {
            var contain = false;
            foreach (var data in MailDatas)
            {
                if (data.ID == md.ID)
                {
                    contain = true;
                    break;
                }
            }
            if (!contain)
            {
                toAddList.Add(md);
                if (_hasReadImportantIds != null && _hasReadImportantIds.Contains(md.ID))
                {
                    md.IsNew = false;
                }
            }
        }
        AddMails(toAddList);
        UpdateHasReadImportantMailIDList();
    }
    #endregion

    /// <summary>
    /// Set by RequestMailList and read by both response callbacks, so it applies to whatever
    /// responses arrive after the latest request.
    /// </summary>
    private bool questAll = false;
    /// <summary>
    /// A full fetch passes -1, and an incremental one passes the newest server send time seen so
    /// far. Every call also requests the important-message list.
    /// </summary>
    public void RequestMailList(bool questAll)
    {
        this.questAll = questAll;
        if (questAll)
        {
            GameServerHelper.Instance.GetMailList(-1);
        }
        else
        {
            GameServerHelper.Instance.GetMailList(lastServerMailTime);
        }
        RequestImportantMsgList();
    }

    public void RequestImportantMsgList()
    {
       GameServerHelper.Instance.GetImportantMsgList();
    }

    /// <summary>
    /// Rebuilds from scratch, counting only mails that are read, not local and not important.
    /// Called from Accept and after each mail-list response.
    /// </summary>
    public void UpdateHasMailIDList() 
    {
        if (_hasReadMailIds == null)
        {
            _hasReadMailIds = new List<string>();
        }
        _hasReadMailIds.Clear();
        for (var i = 0; i < MailDatas.Count; i++)
        {
            if (!MailDatas[i].IsNew && !MailDatas[i].IsLocalMail && MailDatas[i].mailType != MailData.EMailType.ImportantMesage)
            {
                _hasReadMailIds.Add(MailDatas[i].ID);
            }
        }
    }

    /// <summary>
    /// Rebuilds from scratch, counting only read important messages; called from Accept and after
    /// each important-message response.
    /// </summary>
    public void UpdateHasReadImportantMailIDList()
    {
        if (_hasReadImportantIds == null)
        {
            _hasReadImportantIds = new List<string>();
        }
        _hasReadImportantIds.Clear();
        for (var i = 0; i < MailDatas.Count; i++)
        {
            if (!MailDatas[i].IsNew && MailDatas[i].mailType == MailData.EMailType.ImportantMesage)
            {
                _hasReadImportantIds.Add(MailDatas[i].ID);
            }
        }
    }

    #region 侧边菜单信箱

    /// <summary>
    /// Only asks PopupPanelManager to show the panel; the mails are filled in later by
    /// OnMailBoxUIShow. Calls while the panel is open do nothing and are not tracked.
    /// </summary>
    public void ShowMailBoxUI()
    {
        if (MailBoxIsShow)
            return;

        PopupPanelManager.Current.ShowMailBox();
        Tracker.Instance.TrackClickMail();
    }

    //当邮箱UI加载完成之后
    public void OnMailBoxUIShow() 
    {
        // Runs once the panel exists: it records the open time, which raises MailBoxOpenEvent,
        // hands the whole list to the panel, then updates the accept-all state.
        UpdateLastOpenMailBoxTime(); //更新上次打开邮箱的时间
        mailBoxUI.InitMail(MailDatas);
        CheckAcceptAll();
    }

    /// <summary>
    /// Raises MailBoxCloseEvent before closing, and only when the panel is open.
    /// </summary>
    public void HideMailBoxUI()
    {
        if (!MailBoxIsShow)
            return;
        EventManager.ExecuteEvent(MailBoxCloseEvent);
        PopupPanelManager.Current.HideMailBox(mailBoxUI, PopupPanelCloseType.Close);
    }
    #endregion

    #region  明信片信件

    //打开y信件
    public void ShowMailLetterPaper(MailData md,bool autoPopUp)
    {
        // An open letter paper is reused with the new mail. Otherwise the mail is kept in
        // showMailData until OnMailPaperShowFinish initialises the new panel. Tracking passes "0"
        // for automatic pop-ups and "1" otherwise.
        if (md == null)
        {
            Debug.LogError("邮件为空打不开");
            return;
        }
        if (MailPaperIsShow)
        {
            mailLetterPaper.Init(md);
        }
        else
        {
            showMailData = md;
            PopupPanelManager.Current.ShowMailLetterPaper();
        }
        Tracker.Instance.TrackMailLetterPaperPanel(md.mailType.ToString(), md.ID,autoPopUp ? "0" : "1");
    }

    //监听事件
    public void OnMailPaperShowFinish()
    {
        // Must follow ShowMailLetterPaper, because it reads the mail stored there.
        mailLetterPaper.Init(showMailData);
    }

    public void HideMailLetterPaper()
    {
        if (!MailPaperIsShow)
            return;
        // The letter paper is closed through the same HideMailBox call used for the mailbox.
        PopupPanelManager.Current.HideMailBox(mailLetterPaper, PopupPanelCloseType.Close);
    }
    #endregion

    /// <summary>
    /// Raised after every change to the mail set so listeners can refresh.
    /// </summary>
    private void NotifyUpdate()
    {
        EventManager.ExecuteEvent(MailUpdateEvent);
    }
    #region 任务完成后发信件
    /// <summary>
    /// Looks up the finished task in TaskConfig and sends each local mail it lists, each subject to
    /// AddLocalMail's limits.
    /// </summary>
    private void HandleTaskFinished(string taskId)
    {
        TaskItem item = TaskConfig.Current.GetItem(taskId);

        if (item.localMailWhenFinish != null && item.localMailWhenFinish.Length > 0)
        {
            for (int i = 0; i < item.localMailWhenFinish.Length; i++)
            {
                MailManager.current.AddLocalMail(item.localMailWhenFinish[i]);
            }
        }
    }

    /// <summary>
    /// Counts as unlocked once the T_EntranceGreetVisitor task is finished; CheckVersionUpdate
    /// depends on this.
    /// </summary>
    public bool IsUnLock()
    {
        return GameManager.Instance.User.GetTaskInfo("T_EntranceGreetVisitor").Status == TaskStatus.Finish;
    }

    /// <summary>
    /// Mail waiting for the letter paper to finish showing.
    /// </summary>
    private MailData showMailData;

    #endregion

    #region 序列化
    /// <summary>
    /// Empties the mail list and the open mailbox, and resets the saved fields: open time, server
    /// cursor, both read lists, GameVersion, show counts and receive counts.
    /// </summary>
    public void Clear()
    {
        MailDatas.Clear();
        NotifyUpdate();

        if (MailBoxIsShow)
        {
            mailBoxUI.RemoveAll();
            CheckAcceptAll();
        }
        _lastOpenMailBoxTime = 0;
        lastServerMailTime = 0;
        if (_hasReadMailIds != null)
        {
            _hasReadMailIds.Clear();
        }
        if (_hasReadImportantIds != null)
        {
            _hasReadImportantIds.Clear();
        }
        GameVersion = null;
        if (_importantMsgShowNum != null)
        {
            _importantMsgShowNum.Clear();
        }

        if (MailGotNum != null)
        {
            MailGotNum.Clear();
        }
    }

    /// <summary>
    ///清除服务器邮件
    /// </summary>
    public void ClearServerMails()
    {
        // Removes only server mails and keeps local ones, iterating backward so RemoveAt does not
        // shift unvisited entries. Unlike RemoveMail, this does no tracking, and MailUpdateEvent
        // is raised once at the end.
        for (int i = MailDatas.Count - 1; i > -1; i--)
        {
            if (!MailDatas[i].IsLocalMail)
            {
                var removedId = MailDatas[i].ID;
                MailDatas.RemoveAt(i);
                if (MailBoxIsShow)
                {
                    mailBoxUI.RemoveMail(removedId);
                    CheckAcceptAll();
                }
            }
        }
        NotifyUpdate();
    }

    /// <summary>
    /// 从Json反序列化
    /// </summary>
    /// <param name="data"></param>
    /// <returns></returns>
    public void DeserializeFromJson(MTJSONObject data)
    {
        // Restores the state written by SerializeToJson. The saved list holds only local mails and
        // is added with noTrack, so restoring is not tracked as receiving. Server mails return
        // through RequestMailList, where the read lists restored here mark them read. Duplicate
        // IDs in the read lists are skipped. Missing keys give empty collections, except
        // MailGotNum, which is kept if it already exists and gets the saved entries added.
        MailDatas.Clear();

        GameVersion = data.GetString("mailGameUpdate", null);

        MTJSONObject mailArray = data.Get("mailList");
        var list = mailArray.list;
        var mailDatas = new MailData[list.Count];
        for (int i = 0; i < list.Count; ++i)
        {
            MTJSONObject mail = list[i];
            var mailData = MailData.CreateMailFromJson(mail);
            mailDatas[i] = mailData;
        }
        AddMails(mailDatas, true);

        _lastOpenMailBoxTime = data.GetInt("lastOpenMailBoxTime", 0);
        _hasReadMailIds = new List<string>();
        MTJSONObject hasReadMailIds = data.Get("hasReadMailIds");
        if (hasReadMailIds != null && hasReadMailIds.isList)
        {
            var hasReadList = hasReadMailIds.list;
            for (var i = 0; i < hasReadList.Count; i++)
            {
                var hasReadId = hasReadList[i].s;
                if (!_hasReadMailIds.Contains(hasReadId))
                {
                    _hasReadMailIds.Add(hasReadId);
                }
            }
        }

        _hasReadImportantIds = new List<string>();
        MTJSONObject hasReadImportantIds = data.Get("hasReadImportantIds");
        if (hasReadImportantIds != null && hasReadImportantIds.isList)
        {
            var hasReadList = hasReadImportantIds.list;
            for (var i = 0; i < hasReadList.Count; i++)
            {
                var hasReadId = hasReadList[i].s;
                if (!_hasReadImportantIds.Contains(hasReadId))
                {
                    _hasReadImportantIds.Add(hasReadId);
                }
            }
        }

        _importantMsgShowNum = new Dictionary<string, int>();
        MTJSONObject importantMsgShowNum = data.Get("ImportantMsgShowNum");
        if (importantMsgShowNum != null && importantMsgShowNum.isDict)
        {
            var importantMsgShowNumDict = importantMsgShowNum.dict;
            var dictEnum = importantMsgShowNumDict.GetEnumerator();
            while (dictEnum.MoveNext())
            {
                _importantMsgShowNum.Add(dictEnum.Current.Key, dictEnum.Current.Value.i);
            }
        }
        if (MailGotNum == null)
        {
            MailGotNum = new Dictionary<string, int>();
        }
        MTJSONObject mailGotNum = data.Get("MailGotNum");
        if (mailGotNum != null && mailGotNum.isDict)
        {
            var mailGotNumDict = mailGotNum.dict;
            var dictEnum = mailGotNumDict.GetEnumerator();
            while (dictEnum.MoveNext())
            {
                MailGotNum.Add(dictEnum.Current.Key, dictEnum.Current.Value.i);
            }
        }
    }

    /// <summary>
    /// 序列化到Json
    /// </summary>
    /// <returns></returns>
    public MTJSONObject SerializeToJson()
    {
        // Writes only local mails, since server mails are refetched after load. The read lists,
        // show counts and receive counts are written only when non-null.
        MTJSONObject retval = MTJSONObject.CreateDict();


        MTJSONObject mailArray = MTJSONObject.CreateList();

        foreach (MailData md in MailDatas)
        {
            if (md.IsLocalMail)
            {
                mailArray.Add(md.SerializeToJson());
            }
        }

        retval.Add("mailList", mailArray);
        retval.Add("mailGameUpdate", GameVersion);
        retval.Add("lastOpenMailBoxTime", _lastOpenMailBoxTime);
        if (_hasReadMailIds != null)
        {
            var hasReadMailIds = MTJSONObject.CreateList();
            for (var i = 0; i < _hasReadMailIds.Count; i++)
            {
                hasReadMailIds.Add(_hasReadMailIds[i]);
            }
            retval.Add("hasReadMailIds", hasReadMailIds);
        }
        if (_hasReadImportantIds != null)
        {
            var hasReadImportantIds = MTJSONObject.CreateList();
            for (var i = 0; i < _hasReadImportantIds.Count; i++)
            {
                hasReadImportantIds.Add(_hasReadImportantIds[i]);
            }
            retval.Add("hasReadImportantIds", hasReadImportantIds);
        }

        if (_importantMsgShowNum != null)
        {
            var importantMsgShowNum = MTJSONObject.CreateDict();
            var dictEnum = _importantMsgShowNum.GetEnumerator();
            while (dictEnum.MoveNext())
            {
                importantMsgShowNum.Add(dictEnum.Current.Key, dictEnum.Current.Value);
            }
            retval.Add("ImportantMsgShowNum", importantMsgShowNum);
        }

        if (MailGotNum != null)
        {
            var mailGotNumbers = MTJSONObject.CreateDict();
            var dictEnum = MailGotNum.GetEnumerator();
            while (dictEnum.MoveNext())
            {
                mailGotNumbers.Set(dictEnum.Current.Key, dictEnum.Current.Value);
            }
            retval.Add("MailGotNum", mailGotNumbers);
        }
        return retval;
    }

    #endregion

    #region 测试命令

    /// <summary>
    /// Debug helper that adds a free-form local mail with the given title and content.
    /// </summary>
    public static void CheatMail(string cheatTitle, string cheatContent)
    {
        var md = MailData.CreateMailForCheat(MailData.EMailType.LocalMail, cheatTitle, cheatContent);
        MailManager.current.AddMail(md);
    }

    /// <summary>
    /// Tries the string as a config mail ID first. When AddLocalMail returns null, because there is
    /// no config or the receive cap is reached, it falls back to a free-form mail using the string
    /// as both title and content.
    /// </summary>
    public static void CheatMail(string cheatStr)
    {
        var md = MailManager.current.AddLocalMail(cheatStr);
        if (md == null)
        {
            CheatMail(cheatStr, cheatStr);
        }
    }

    /// <summary>
    /// Debug helper that adds a test local mail through the normal AddMail path, including
    /// tracking.
    /// </summary>
    public static void TestMail()
    {
        var md = MailData.CreateMailForTest(MailData.EMailType.LocalMail);
        MailManager.current.AddMail(md);
    }

    #endregion

}
