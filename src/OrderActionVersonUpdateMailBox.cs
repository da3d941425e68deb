/// <summary>
/// Order action that adds a local mail keyed by the game version as a string when the mail manager
/// reports a version update. It stores that version as the mail manager's version, adds it to the
/// user's version rewards list, opens that mail's letter and unregisters itself. A non-Normal map
/// environment or a missing mail manager makes it return false.
/// </summary>
public class OrderActionVersonUpdateMailBox : IOrderAction
{
    //版本更新的郵件
    
    public OrderActionVersonUpdateMailBox()
    { }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.VersionUpdateMail;
    }

    public bool Execute()
    {
        if ((GameManager.Instance.CurrSceneType == SceneType.MapScene) && (HopEnvController.Current.Status != HopEnvStatus.Normal))
        {
            return false;
        }

        //check if show
        if (MailManager.current == null)
        {
            return false;
        }

        if (MailManager.current.CheckVersionUpdate())
        {
            var versionId = string.Empty + CommonConfig.GameVersion;
            MailManager.current.AddLocalMail(versionId, MailData.EMailType.LocalMail);

            MailManager.current.GameVersion = CommonConfig.GameVersion;
            GameManager.Instance.User.VersionRewardsList.Add(CommonConfig.GameVersion);
            
            MailData mailData = MailManager.current.GetMailData(versionId);
            MailManager.current.ShowMailLetterPaper(mailData, true);

			OrderActionManager.UnRegisterAction(this); //執行反註冊
			return true;
        }

        return false;
    }
}
