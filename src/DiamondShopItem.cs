/*
 * Fills one row of a diamond shop with an in-app purchase item and starts its purchase when
 * tapped. The owning DiamondShopBox calls UpdateDiamondPayItem. That method stores the box, pay
 * source and ids, then hands off to UpdateItemInternal, which subclasses override, to draw the
 * price, name, tag badges, icon and rewards. OnBuy passes the stored id to SolreTraManager with
 * this row as listener. The two callbacks then hand the busy state back to the box and show the
 * result prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;
using QuabeRex.Purchase;

public class DiamondShopItem : MonoBehaviour, SolreTraManagerPurchaseListener
{
    public GameObject hotIcon;
    public GameObject bestValueIcon;
    public GameObject limitedIcon;
    public Image icon;
    public UITextLanguage Text_name;
    public Text price;
    public GameObject[] InfoList;
    
    /// <summary>
    /// Set by UpdateDiamondPayItem. While it is null, OnBuy ignores taps and the purchase callbacks
    /// skip the box.
    /// </summary>
    protected DiamondShopBox diamondShopBox;

    protected PaySourceVia _paySourceVia;
    protected string _iapID;
    protected string _iapKey;

    public void UpdateDiamondPayItem(DiamondShopBox _diamondShopBox, IGameIapItem item, PaySourceVia paySourceVia)
    {
        gameObject.SetActive(true);

        diamondShopBox = _diamondShopBox;
        _paySourceVia = paySourceVia;
        _iapKey = item.iapKey;
        _iapID = item.iapId;
        // Ids and pay source are stored before drawing because OnBuy and its tracking call read
        // these fields later, not the item.
        UpdateItemInternal(item);
    }

    protected virtual void UpdateItemInternal(IGameIapItem item)
    {
        price.text = item.priceString;
        Text_name.langKeyTail = item.iapKey;
        hotIcon.SetActive(item.iapTag == IAPTag.Hot);
        bestValueIcon.SetActive(item.iapTag == IAPTag.BestValue);
        if(limitedIcon != null)
        {
            limitedIcon.SetActive(item.iapTag == IAPTag.TimeLimited);
        }
        icon.SetImageWithSpriteNativeSize(AssetUtility.CreateIconImage(item.icon, "IAPDefault"));
        
        
        // The three reward boxes are used only when exactly three are wired. Any other setup falls
        // through to the single number text below.
        if (InfoList != null && InfoList.Length == 3)
        {           
            //根据奖励显示不同的背景展示框
            switch (item.awardItems.Count)
            {
                // With two awards the first box stays hidden and boxes two and three carry them.
                // Counts above three match no case and leave the boxes as they were.
                case 0:
                    InfoList[0].SetActive(false);
                    InfoList[1].SetActive(false);
                    InfoList[2].SetActive(false);
                    break;
                case 1:
                    InfoList[0].SetActive(true);
                    InfoList[1].SetActive(false);
                    InfoList[2].SetActive(false);
                    break;
                case 2:
                    InfoList[0].SetActive(false);
                    InfoList[1].SetActive(true);
                    InfoList[2].SetActive(true);
                    break;
                case 3:
                    InfoList[0].SetActive(true);
                    InfoList[1].SetActive(true);
                    InfoList[2].SetActive(true);
                    break;
            }

            //针对每种背景，改变奖励物品的样子
            int idx = 0;
            for (int i = 0; i < InfoList.Length; i++)
            {
                GameObject infoImage = InfoList[i];
                if (infoImage.activeSelf == false)
                    continue;

                Image goldIconspiteImage = infoImage.transform.Find("IconGold").GetComponent<Image>();
                Text valueText = infoImage.transform.Find("NumText").GetComponent<Text>();
                SystemAwardItem systemAward = item.awardItems[idx];
                idx++;
        
                goldIconspiteImage.sprite = AssetUtility.CreateSystemItem(systemAward.type, systemAward.subType);
                valueText.resizeTextForBestFit = true;
                // Unlimited energy uses the award's own text form; every other type is a plain
                // number passed through FormatNum.
                if (systemAward.type == SysteItemType.UnlimitEnergy)
                {
                    valueText.text = systemAward.numToString();
                }
                else
                {
                    valueText.text = StringUtil.FormatNum(systemAward.num, 6);
                }
            }


        }
        else if(item.awardItems.Count>0)
        {
            // Without the three boxes, only the first award's amount is shown, in the child at
            // Num/NumText.
            Text VAL = transform.Find("Num/NumText").GetComponent<Text>();
            VAL.text = StringUtil.FormatNum(item.awardItems[0].num, 6);
        }


    }

    public virtual void OnBuy()
    {
        // Taps are dropped while no box is attached or the box is still animating in or out.
        if (diamondShopBox == null || diamondShopBox.IsShowingOrHiding())
        {
            return;
        }
        Tracker.Instance.Track("shop", "BuyItem", _paySourceVia.ToString(), _iapID, _iapKey);
        SolreTraManager.Instance.PurchaseItem(_iapID, _paySourceVia.ToString(), this);
    }

    #region SolreTraManagerListener
    public void OnPurchaseStarted(string key)
    {
        // StartBuy receives this row so the box knows which row is buying.
        if (diamondShopBox != null)
            diamondShopBox.StartBuy(this);
    }

    public void OnPurchaseFinished(string key, SolreTraResult result)
    {
        if (diamondShopBox != null)
            diamondShopBox.FinishedBuy();
        
        // The prompt is shown even when no box is attached, and it gets the stored id rather than
        // the callback key.
        PopupPanelManager.Current.ShowPurchasePromptBox(new PurchasePromptBoxInfo(result, _iapID));
    }
    #endregion
}
