/*
 * Shows one mail as a letter popup. Init fills the reward area, the body text and the stamp from a
 * MailData, then starts a coroutine that loads the mail's photos from the web or from local
 * resources. Before anything is read, mails listed in MailManager.PhotoUrlChangedMails get their
 * photo URLs replaced by the config copy of the same mail. OnClaim depends on Init having run,
 * because it reads the awards and the fly animation set up there. It claims through MailManager
 * and then either flies a single reward or passes several rewards to a gift view.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public class MailLetterPaper : PopupPanel
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null whenever no panel is alive.
    /// </summary>
    public static MailLetterPaper current;

    /// <summary>
    /// reward is used for exactly one award and rewardMulti for two or more; Init hides both first
    /// and then enables at most one.
    /// </summary>
    public GameObject reward;
    public GameObject rewardMulti;

    /// <summary>
    /// photoParent and photo are paired by index, and DownLoadPhoto stops at the shorter of the two
    /// arrays.
    /// </summary>
    public Transform[] photoParent;
    public RawImage[] photo;

    public RawImage singlePhoto;

    MailData _mailData;
    [SerializeField]
    private GameObject _singlePhotoObj;
    [SerializeField]
    private GameObject _doublePhotoObj;
    [SerializeField]
    private Text _noPhotoText;
    private List<SystemAwardItem> _awards;
    [SerializeField]
    private Text _salutationText;
    [SerializeField]
    private Shadow _salutationTextShadow;
    [SerializeField]
    public Text Text_Content;
    [SerializeField]
    private Text _signatureText;
    [SerializeField]
    private GameObject _MTMailLetterStamp;
    [SerializeField]
    private GameObject _localMailLetterStamp;
    [SerializeField]
    private Text _claimBtnText;
    /// <summary>
    /// Blocks repeated OnClaim calls while a diamond reward's fly animation runs; its completion
    /// callback clears it.
    /// </summary>
    private bool _goldIsFlying;

    protected override void Awake()
    {
        base.Awake();
        current = this;
        // Photo slots start hidden, and DownLoadPhoto shows each one only after its texture has
        // loaded.
        for (var i = 0; i < photoParent.Length; i++)
        {
            photoParent[i].gameObject.SetActive(false);
        }


    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        current = null;
    }

    protected override void OnShowEffectStart()
    {
        MailManager.current.OnMailPaperShowFinish();
        base.OnShowEffectStart();

    }


    public void Init(MailData mailData)
    {
        _mailData = mailData;
        // Runs before urlList is read, and overwrites elements of the existing urlList array, so
        // the coroutine started at the end of Init loads the replaced URLs.
        RefixMailUrl(ref _mailData);
        _awards = _mailData.systemAwardItems;

        reward.SetActive(false);
        rewardMulti.SetActive(false);

        if (_awards.Count == 0)
        {
            _claimBtnText.text = LangConfig.Current.GetLangByKey("common.ok", new object[0]);
        }
        else if (_awards.Count == 1)
        {

            reward.gameObject.SetActive(true);
            SystemAwardItem item = _awards[0];
            Image image = reward.transform.Find("Image").GetComponent<Image>();
            image.sprite = AssetUtility.CreateSystemItem(item.type, item.subType);

            image.SetNativeSize();

            Text label = reward.GetComponentInChildren<Text>();
            label.text = item.numToString();

            label.resizeTextForBestFit = true;

            // Kept in a field because OnClaim triggers this fly animation for the single-award
            // case.
            flyProp = image.gameObject.AddComponent<FlyProp>();
            flyProp.item = item;
            flyProp.labelCoinReward = label;
            RectTransform panelTransform = reward.transform.GetComponent<RectTransform>();

            var startFixPos = label.GetComponent<RectTransform>().anchoredPosition.x;

            // The Arabic update runs before preferredWidth is read below, so the width is measured
            // on the updated text.
            var uiLabel = label.GetComponent<UITextAutoUpdateArabic>();

            if (uiLabel != null)
            {
                uiLabel.UpdateForArabic();
            }

            // The new width is the larger of the current width and 1.5 times the label's x offset
            // plus its preferred width, minus 30. For example, width 200, x 40 and preferred 150
            // give max(200, 210) - 30 = 180.
            float width = Mathf.Max(panelTransform.sizeDelta.x, startFixPos * 1.5f + label.preferredWidth) - 30;

            panelTransform.sizeDelta = new Vector2(width, panelTransform.sizeDelta.y);

            _claimBtnText.text = LangConfig.Current.GetLangByKey("claimbutton", new object[0]);
        }
        else
        {
            rewardMulti.SetActive(true);
            _claimBtnText.text = LangConfig.Current.GetLangByKey("claimbutton", new object[0]);
        }

        // One part is the body alone, and three parts are salutation|body|signature. For example,
        // "Dear|Hello|Team" gives the salutation "Dear", the body "Hello" and the signature
        // "Team". Any other count, such as 2, leaves all three texts unchanged.
        string[] contents = _mailData.content.Split('|');
        if (contents.Length == 1)
        {
            Text_Content.text = contents[0];
            _signatureText.text = string.Empty;
            _salutationText.text = string.Empty;
        }
        else if (contents.Length == 3)
        {
            Text_Content.text = contents[1];
            _signatureText.text = contents[2];
            _salutationText.text = contents[0];

            // Important messages get an orange salutation and all others a grey one, with the same
            // colour on both the text and its shadow.
            if (_mailData.mailType == MailData.EMailType.ImportantMesage)
            {
                _salutationText.color = new Color(249f / 255f, 120f / 255f, 26f / 255f);
                _salutationTextShadow.effectColor = new Color(249f / 255f, 120f / 255f, 26f / 255f);
            }
            else
            {
                _salutationText.color = new Color(131f / 255f, 128f / 255f, 118f / 255f);
                _salutationTextShadow.effectColor = new Color(131f / 255f, 128f / 255f, 118f / 255f);
            }
        }

        // The Arabic updates must come before the preferredHeight reads below, or the layout would
        // be sized for the text as it was before the update.
        UITextAutoUpdateArabic contentLabel = Text_Content.GetComponent<UITextAutoUpdateArabic>();
        if (contentLabel != null)
        {
            contentLabel.UpdateForArabic();
        }

        UITextAutoUpdateArabic signatureLabel = _signatureText.GetComponent<UITextAutoUpdateArabic>();
        if (signatureLabel != null)
        {
            signatureLabel.UpdateForArabic();
        }

        RectTransform contentRectTransfrom = Text_Content.transform.GetComponent<RectTransform>();
        // The content box is made tall enough for both texts; for example, a body of 120 and a
        // signature of 30 give 150.
        contentRectTransfrom.sizeDelta = new Vector2(contentRectTransfrom.sizeDelta.x, Text_Content.preferredHeight + _signatureText.preferredHeight);

        RectTransform signatureRectTransform = _signatureText.transform.GetComponent<RectTransform>();
        signatureRectTransform.sizeDelta = new Vector2(signatureRectTransform.sizeDelta.x, _signatureText.preferredHeight);

        if (_mailData.IsLocalMail)
        {
            _localMailLetterStamp.SetActive(true);
            _MTMailLetterStamp.SetActive(false);
        }
        else
        {
            _localMailLetterStamp.SetActive(false);
            _MTMailLetterStamp.SetActive(true);
        }

        StartCoroutine(DownLoadPhoto(mailData));
    }

    /// <summary>
    /// For a mail whose ID is listed, this copies the config URLs over the mail's URLs index by
    /// index, up to the shorter array. For example, if the mail has 3 URLs and the config has 2,
    /// the first 2 are replaced and the third is kept. A null mail or an unlisted ID leaves
    /// everything as it was.
    /// </summary>
    private void RefixMailUrl(ref MailData mail)
    {
        if (mail == null)
            return;

        if (!MailManager.PhotoUrlChangedMails.Contains(mail.ID))
            return;

        var configMail = MailData.CreateMailFromConfig(mail.ID, MailData.EMailType.LocalMail);

        var cnt = Mathf.Min(mail.urlList.Length, configMail.urlList.Length);

        for (int i = 0; i < cnt; i ++)
        {
            mail.urlList[i] = configMail.urlList[i];
        }
    }

    FlyProp flyProp;

    /// <summary>
    /// Returns at once while a diamond fly is in progress. With zero or one award it claims and
    /// tracks immediately. With more awards, the claim waits until the gift view is shown.
    /// </summary>
    public void OnClaim()
    {
        if (_goldIsFlying)
        {
            return;
        }

        if (_awards.Count <= 1)
        {
            MailManager.current.Claim(_mailData);
            Tracker.Instance.TrackMailLetterPaperPanel(_mailData.mailType.ToString(), _mailData.ID, "2");

            if (_awards.Count == 1 && flyProp != null)
            {
                // Non-diamond rewards start flying and the paper hides right away. A diamond
                // reward hides the paper only when its fly finishes, and _goldIsFlying guards that
                // interval.
                if (flyProp.item.type != SysteItemType.Diamond)
                {
                    flyProp.Fly();

                    MailManager.current.HideMailLetterPaper();
                }
                else
                {
                    _goldIsFlying = true;
                    flyProp.Fly(() =>
                    {
                        _goldIsFlying = false;
                        MailManager.current.HideMailLetterPaper();
                    });
                }
            }
            else
            {
                MailManager.current.HideMailLetterPaper();
            }
        }
        else
        {
            MailManager.current.HideMailLetterPaper();
            MailManager.current.HideMailBoxUI(); //这里需要关闭mailbox, DialogBox调用了CoverManager, 不然MailBox还会在上面
            // The paper and mailbox close first; the claim and the "got" tracking run in
            // showCallback, so they happen only once the gift view actually appears.
            var giftData = new OpenGiftView.Data(_awards, "Popup/MailGiftBox", null, null, null, string.Empty, true, "Mail_Reward_Title", string.Empty, string.Empty);
            giftData.showCallback = () =>
            {
                giftData.IssueDelayInfo();
                MailManager.current.Claim(_mailData);
                Tracker.Instance.TrackMailLetterGot(_mailData.mailType.ToString(), _mailData.ID);
            };
            PopupPanelManager.Current.ShowOpenGiftView(giftData);

            Tracker.Instance.TrackMailLetterPaperPanel(_mailData.mailType.ToString(), _mailData.ID, "2");

        }
    }


    /// <summary>
    /// URLs are loaded one after another in array order, and each yields until its load completes.
    /// A null or empty list, or a single empty string, shows only the no-photo text.
    /// </summary>
    private IEnumerator DownLoadPhoto(MailData mailData)
    {
        string[] urls = mailData.urlList;
        if (urls == null || urls.Length == 0 || (urls.Length == 1 && urls[0] == string.Empty))
        {
            _doublePhotoObj.SetActive(false);
            _singlePhotoObj.SetActive(false);
            _noPhotoText.gameObject.SetActive(true);
            yield break;
        }

        // One URL uses the single large image, while several URLs use the indexed photo slots.
        var isSinglePhoto = urls.Length == 1;

        if (isSinglePhoto)
        {
            _doublePhotoObj.SetActive(false);
            _singlePhotoObj.SetActive(true);
            _noPhotoText.gameObject.SetActive(true);
            singlePhoto.gameObject.SetActive(false);
        }
        else
        {
            _doublePhotoObj.SetActive(true);
            _singlePhotoObj.SetActive(false);
            _noPhotoText.gameObject.SetActive(true);
            for (int i = 0; i < urls.Length && i < photoParent.Length; i++)
            {
                photoParent[i].gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < urls.Length; i++)
        {
            // This bound applies in the single layout too, so even the one URL needs photo and
            // photoParent to have at least one element.
            if (i >= photo.Length || i >= photoParent.Length)
            {
                break;
            }

            var url = urls[i];
            url = url.Trim();

            // The match ignores case and also covers "https"; any other string is loaded as a
            // local resource name through AssetUtility.
            if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                WWW www = new WWW(url);

                yield return www;
                // On a download error the slot stays hidden and the loop moves on to the next URL.
                if (string.IsNullOrEmpty(www.error))
                {
                    if (isSinglePhoto)
                    {
                        singlePhoto.texture = www.texture;
                        singlePhoto.gameObject.SetActive(true);
                    }
                    else
                    {
                        photo[i].texture = www.texture;
                        photoParent[i].gameObject.SetActive(true);
                    }
                }
            }
            else
            {
                ResourceRequest rr = AssetUtility.CreateLocalMailPhoto(url);
                yield return rr;

                Texture tex = null;
                // If the loaded asset is missing or is not a Texture, tex stays null and nothing
                // is shown for this index.
                if (rr.isDone)
                {
                    tex = rr.asset as Texture;
                }

                if (tex != null)
                {
                    if (isSinglePhoto)
                    {
                        singlePhoto.texture = tex;
                        singlePhoto.gameObject.SetActive(true);
                    }
                    else
                    {
                        photo[i].texture = tex;
                        photoParent[i].gameObject.SetActive(true);
                    }
                }
            }
        }
    }
}
