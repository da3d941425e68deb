using System;
using System.Collections.Generic;
using QuabeRex;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A gift box that opens to show its awards (Data): the box (a prefab, or the box object its caller
/// made), which goes with the view, a title and a content text, then the awards one after the other (ARRAY_DELAY).
/// A tap once all are out lets the awards go: the top bar counts in what it held back, the view
/// hides, and OPEN_GIFT_VIEW_CLOSED tells the awards' source.
/// </summary>
public class OpenGiftView : PopupPanel
{
    public const string OPEN_GIFT_VIEW_CLOSED = "OPEN_GIFT_VIEW_CLOSED";

    /// <summary>
    /// The start delay of each award (by how many awards there are and its place): two frames at
    /// 30 fps after the one before.
    /// </summary>
    public static readonly float[][] ARRAY_DELAY = MakeDelays(12, 2f / 30f);

    [SerializeField]
    private Transform _boxRoot;
    [SerializeField]
    private Transform _itemsRoot;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _content;
    [SerializeField]
    private GameObject _continueView;

    private Data _data;
    private GameObject _box;
    private readonly List<SystemAwardItemView> _items = new List<SystemAwardItemView>();
    private float _showTime;
    private float _allShownTime;

    private static float[][] MakeDelays(int maxCount, float step)
    {
        var table = new float[maxCount][];
        for (int count = 1; count <= maxCount; count++)
        {
            table[count - 1] = new float[count];
            for (int i = 0; i < count; i++)
            {
                table[count - 1][i] = i * step;
            }
        }
        return table;
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        _data = _popupPanelAnimInfo.data as Data;
        // A box the caller made for the view (on the effect layer, or its own panel's box, which it then makes anew) is
        // the view's, as the box made from a prefab: it goes with the view.
        _box = !string.IsNullOrEmpty(_data.boxPrefabPath) ? _data.box
            : _data.spawnClickEffectTar != null ? _data.spawnClickEffectTar.gameObject : null;
        if (_box != null)
        {
            _box.transform.SetParent(_boxRoot, false);
            _data.rewardBoxConfig = _box.GetComponent<RewardBoxConfig>();
        }
        _title.text = string.IsNullOrEmpty(_data.titleWindowPrefabPath) ? string.Empty : LangConfig.Current.GetLangByKey(_data.titleWindowPrefabPath);
        _content.text = string.IsNullOrEmpty(_data.contentWindowPrefabPath) ? string.Empty : LangConfig.Current.GetLangByKey(_data.contentWindowPrefabPath);
        _continueView.SetActive(false);

        int count = _data.rewards == null ? 0 : _data.rewards.Count;
        int row = Mathf.Clamp(count, 1, ARRAY_DELAY.Length) - 1;
        _allShownTime = 0f;
        for (int i = 0; i < count; i++)
        {
            SystemAwardItemView item = AssetUtility.CreateSystemAwardItemView(_data.itemPrefabPath);
            if (item == null)
            {
                continue;
            }
            item.transform.SetParent(_itemsRoot, false);
            item.UpdateView(_data.rewards[i]);
            item.gameObject.SetActive(false);
            _items.Add(item);
            _allShownTime = ARRAY_DELAY[row][Mathf.Min(i, ARRAY_DELAY[row].Length - 1)];
        }
        _showTime = 0f;
        if (_data.showCallback != null)
        {
            _data.showCallback();
        }
    }

    private void Update()
    {
        if (_data == null || _continueView.activeSelf)
        {
            return;
        }
        _showTime += Time.deltaTime;
        int row = Mathf.Clamp(_items.Count, 1, ARRAY_DELAY.Length) - 1;
        for (int i = 0; i < _items.Count; i++)
        {
            float delay = ARRAY_DELAY[row][Mathf.Min(i, ARRAY_DELAY[row].Length - 1)];
            if (_showTime >= delay && !_items[i].gameObject.activeSelf)
            {
                _items[i].gameObject.SetActive(true);
            }
        }
        if (_showTime >= _allShownTime)
        {
            _continueView.SetActive(true);
        }
    }

    /// <summary>
    /// A tap on the view: once every award is out, the awards go to the top bar and the view hides.
    /// </summary>
    public void OnClick()
    {
        if (_data == null || !_continueView.activeSelf || IsShowingOrHiding())
        {
            return;
        }
        _data.ClearDelayInfo();
        PopupPanelManager.Current.HideOpenGiftView(this);
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        OnClick();
        return true;
    }

    protected override void OnHideEffectDone()
    {
        base.OnHideEffectDone();
        foreach (SystemAwardItemView item in _items)
        {
            Destroy(item.gameObject);
        }
        _items.Clear();
        if (_box != null)
        {
            Destroy(_box);
            _box = null;
        }
        Data data = _data;
        _data = null;
        EventManager.ExecuteEvent<RewardBoxSourceType>(OPEN_GIFT_VIEW_CLOSED, data.sourceType);
        if (data.finishCallBack != null)
        {
            data.finishCallBack();
        }
        if (data.closeCallback != null)
        {
            data.closeCallback();
        }
    }

    /// <summary>
    /// What a gift box gives and how it looks. The delay infos hold the top bar's counts back until
    /// the awards fly there; IssueDelayInfo grants the awards and makes them itself.
    /// </summary>
    public class Data
    {
        public readonly List<SystemAwardItem> rewards;
        public readonly string boxPrefabPath = string.Empty;
        public readonly Transform spawnClickEffectTar;
        public PropertyViewDelayInfo<int> property1_delayInfo;
        public PropertyViewDelayInfo<EnergyStruct> property2_delayInfo;
        public PropertyViewDelayInfo<EnergyStruct> alternateEnergyDelayInfo;
        public PropertyViewDelayInfo<int> property3_delayInfo;
        public readonly string contentWindowPrefabPath;
        public readonly bool otherGiftCanvasValue;
        public readonly string titleWindowPrefabPath;
        public readonly string actorPrefabPath;
        public readonly string itemPrefabPath;
        public readonly Action closeCallback;
        /// <summary>The box made from boxPrefabPath, which the view shows.</summary>
        public readonly GameObject box;
        /// <summary>The opened box's own settings (its animation): the made box's, or the given target's once the view shows.</summary>
        public RewardBoxConfig rewardBoxConfig;
        public Action showCallback;
        public Action finishCallBack;

        /// <summary>The source told when the view closes: the one named like the awards' tracking source.</summary>
        public RewardBoxSourceType sourceType;

        public Data(List<SystemAwardItem> rewards, string boxPrefabPath,
                    PropertyViewDelayInfo<int> property1_delayInfo = null,
                    PropertyViewDelayInfo<EnergyStruct> property2_delayInfo = null,
                    PropertyViewDelayInfo<int> property3_delayInfo = null,
                    string contentWindowPrefabPath = "", bool otherGiftCanvasValue = false,
                    string titleWindowPrefabPath = "", string actorPrefabPath = "", string itemPrefabPath = "",
                    Action closeCallback = null)
            : this(rewards, (Transform)null, property1_delayInfo, property2_delayInfo, property3_delayInfo,
                   contentWindowPrefabPath, otherGiftCanvasValue, titleWindowPrefabPath, actorPrefabPath, itemPrefabPath, closeCallback)
        {
            this.boxPrefabPath = boxPrefabPath ?? string.Empty;
            // The box is made with the data, so its settings (a skin) can be chosen before the view shows it.
            box = string.IsNullOrEmpty(this.boxPrefabPath) ? null : AssetUtility.InstantiatePrefab(this.boxPrefabPath);
            if (box != null)
            {
                rewardBoxConfig = box.GetComponent<RewardBoxConfig>();
            }
        }

        public Data(List<SystemAwardItem> rewards, Transform spawnClickEffectTar,
                    PropertyViewDelayInfo<int> property1_delayInfo = null,
                    PropertyViewDelayInfo<EnergyStruct> property2_delayInfo = null,
                    PropertyViewDelayInfo<int> property3_delayInfo = null,
                    string contentWindowPrefabPath = "", bool otherGiftCanvasValue = false,
                    string titleWindowPrefabPath = "", string actorPrefabPath = "", string itemPrefabPath = "",
                    Action closeCallback = null)
        {
            this.rewards = rewards ?? new List<SystemAwardItem>();
            this.spawnClickEffectTar = spawnClickEffectTar;
            this.property1_delayInfo = property1_delayInfo;
            this.property2_delayInfo = property2_delayInfo;
            this.property3_delayInfo = property3_delayInfo;
            this.contentWindowPrefabPath = contentWindowPrefabPath ?? string.Empty;
            this.otherGiftCanvasValue = otherGiftCanvasValue;
            this.titleWindowPrefabPath = titleWindowPrefabPath ?? string.Empty;
            this.actorPrefabPath = actorPrefabPath ?? string.Empty;
            this.itemPrefabPath = itemPrefabPath ?? string.Empty;
            this.closeCallback = closeCallback;
            sourceType = RewardBoxSourceType.None;
            if (this.rewards.Count > 0 && this.rewards[0] != null)
            {
                RewardBoxSourceType named;
                if (Enum.TryParse(this.rewards[0].trackSource.ToString(), out named))
                {
                    sourceType = named;
                }
            }
        }

        /// <summary>
        /// Grants the awards now; the top bar shows them only when the view lets them go.
        /// </summary>
        public void IssueDelayInfo(bool blockDelayShow = false)
        {
            Dictionary<SysteItemType, object> delayInfo = CollectAwardsView.IssueRewardsAndReturnDelayInfo(rewards, float.MaxValue, blockDelayShow);
            if (delayInfo == null)
            {
                return;
            }
            object info;
            if (delayInfo.TryGetValue(SysteItemType.Diamond, out info))
            {
                property1_delayInfo = info as PropertyViewDelayInfo<int>;
            }
            if (delayInfo.TryGetValue(SysteItemType.UnlimitEnergy, out info))
            {
                property2_delayInfo = info as PropertyViewDelayInfo<EnergyStruct>;
            }
            if (delayInfo.TryGetValue(SysteItemType.Energy, out info))
            {
                alternateEnergyDelayInfo = info as PropertyViewDelayInfo<EnergyStruct>;
            }
            if (delayInfo.TryGetValue(SysteItemType.Star, out info))
            {
                property3_delayInfo = info as PropertyViewDelayInfo<int>;
            }
        }

        public void ClearDelayInfo()
        {
            if (property1_delayInfo != null)
            {
                UserInfo.Current.goldPropertyView.RemoveDelayInfo(property1_delayInfo);
            }
            if (property2_delayInfo != null)
            {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(property2_delayInfo);
            }
            if (alternateEnergyDelayInfo != null)
            {
                UserInfo.Current.energyPropertyView.RemoveDelayInfo(alternateEnergyDelayInfo);
            }
            if (property3_delayInfo != null)
            {
                UserInfo.Current.starPropertyView.RemoveDelayInfo(property3_delayInfo);
            }
        }
    }
}
