/*
 * Displays one mail row. Init fills it from a MailData: it picks the icon by mail type, shows the
 * sender's Facebook avatar only when FromFbId is set, shows the refuse button only for friend
 * requests, and chooses the accept label's language key. MailBoxUI reuses these rows, so Init sets
 * each of these parts in both branches rather than relying on earlier state. Accept and Refuse
 * pass the stored mailId to MailManager.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 把邮件Item的相关代码放在这个类中
/// </summary>
public class MailItemInfo : MonoBehaviour
{
    public string mailId;
    public Image icon;
    public Text content;
    public UITextLanguage acceptLanguageText;
    public GameObject BtnRefuse;
    /// <summary>
    /// 发邮件人的头像icon
    /// </summary>
    public HeadIcon headIcon;

    public Sprite[] iconList;

    private string _initAcceptLanguageKey;

    private void Awake()
    {
        // Saves the prefab's original accept key so that other mail types can get it back after a
        // reused row was given the gift-mail key.
        _initAcceptLanguageKey = acceptLanguageText.langKey;
    }

    void Start()
    {

    }
    public void Init(MailData md)
    {
        mailId = md.ID;
        content.text = md.title;
        icon.sprite = GetSprite(md);
        icon.SetNativeSize();

        // 如果邮件中没有FbId字段，或者此字段为空，那么就不需要去加载FaceBook头像了
        if(string.IsNullOrEmpty(md.FromFbId))
        {
            headIcon.gameObject.SetActive(false);
        }
        else
        {
            headIcon.gameObject.SetActive(true);
            headIcon.SetFaceBookId(md.FromFbId, Tracker.GetFacebookPicLocation.MailBox, md.AvatarId);
        }
        if (md.mailType != MailData.EMailType.FriendRequest)
        {
            BtnRefuse.SetActive(false);
        }
        else
        {
            BtnRefuse.SetActive(true);
        }
        if (md.mailType == MailData.EMailType.MtMail || md.mailType == MailData.EMailType.LocalMail)
        {
            // Mt (gift) and local mails share one accept label; all other types restore the key read in
            // Awake.
            acceptLanguageText.langKey = "Mail_List_Button";
        }
        else
        {
            acceptLanguageText.langKey = _initAcceptLanguageKey;
        }
    }

    private Sprite GetSprite(MailData md)
    {
        // The mail type's numeric value indexes iconList, so the array order must follow the enum;
        // a value of -1 uses slot 5.
        int index = (int)md.mailType;
        if(index == -1)
        {
            return iconList[5];
        }
        return iconList[index];
    }

    public void Accept()
    {
        MailManager.current.Accept(mailId);
    }

    public void Refuse()
    {
        MailManager.current.Refuse(mailId);
    }
}
