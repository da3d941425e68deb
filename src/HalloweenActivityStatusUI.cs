/*
 * Popup listing the four Halloween periods with their skin rewards. Awake looks up each period's
 * skin award name and sets each progress bar's maximum to the period's level count. Each time the
 * panel shows, it reads the user model, marks finished periods, reveals or shadows each skin and
 * shows a bar only for the current period.
 */
using QuabeRex;

public class HalloweenActivityStatusUI : PopupPanel
{
    public UnityEngine.GameObject[] checkmarks;
    public MaskedProgressBar[] progressBars;
    public UnityEngine.UI.Image[] skinShadows;
    public UnityEngine.UI.Image[] skins;

    private string[] _skinAwardItemTypes = new string[4];
    private string[] _skinAwardItemName = new string[4];

    public static HalloweenActivityStatusUI instance { get; private set; }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        instance = null;
    }

    protected override void Awake()
    {
        base.Awake();
        // The inspector arrays must hold at least four entries, since index i runs from 0 to 3
        // here and on show.
        for (int i = 0; i < 4; i++)
        {
            var awards = HalloweenActivityConfig.Current.GetAwards(i);
            foreach (var item in awards)
            {
                // Only the first skin award of a period is kept; a period with none leaves its
                // name null.
                if (item.type == SysteItemType.Skin)
                {
                    this._skinAwardItemName[i] = (string)item.subType;
                    this._skinAwardItemTypes[i] = ((string)item.subType).Split('_')[0];
                    break;
                }
            }
            progressBars[i].MaxValue = HalloweenActivityConfig.Current.GetLevels(i).Count;
        }
        instance = this;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        HalloweenActivityUserModel userModel = Singleton<ActivityManager>.Instance
            .GetUserModel<HalloweenActivityUserModel>(ActivityType.Halloween_Event_A);
        if (userModel == null)
        {
            ClosePanel();
            return;
        }
        for (int i = 0; i < 4; i++)
        {
            // The last period counts as done from isCompleted; earlier ones are done once the
            // player's period has moved past them.
            if (i == 3)
            {
                checkmarks[i].SetActive(userModel.isCompleted);
                skinShadows[i].gameObject.SetActive(!userModel.isCompleted);
                skins[i].gameObject.SetActive(userModel.isCompleted);
            }
            else
            {
                checkmarks[i].SetActive(userModel.period > i);
                skinShadows[i].gameObject.SetActive(userModel.period <= i);
                skins[i].gameObject.SetActive(userModel.period > i);
            }
            UnityEngine.Sprite s = AssetUtility.CreateSystemItem(SysteItemType.Skin, this._skinAwardItemName[i]);
            skinShadows[i].sprite = s;
            skins[i].sprite = s;
            progressBars[i].gameObject.SetActive(userModel.period == i);
            if (userModel.period == i)
            {
                // The bar uses raw win counts against the MaxValue set in Awake: period 1 with 3
                // wins and 8 levels fills 3 of 8, while bar 0 is checked and bars 2 and 3 stay
                // shadowed.
                this.progressBars[i].SetValueImmedia(userModel.winCount);
            }
        }
    }

    public void ClosePanel()
    {
        if (IsHiding() == false)
        {
            PopupPanelManager.Current.HideHalloweenActivityStatusUI(this);
        }
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        ClosePanel();
        return true;
    }
}
