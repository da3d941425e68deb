/*
 * Shows a picker for how many water drops to pour on one spring tree; the tree comes in as the
 * panel's data. Init works out the largest allowed amount from what the tree still needs, and
 * UpdateDisplay uses it to enable the plus and minus buttons. Plus and minus move the chosen count
 * within the limits, and confirm checks everything again before calling
 * SpringTreeMapController.WaterTree. The controller's close event and this tree's timeout event
 * close the picker. These are registered in Init and removed in every CloseView.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpringTreeChoseWaterNumUI : PopupPanel
{
    /// <summary>
    /// 总的水
    /// </summary>
    [SerializeField, Tooltip("总的水滴数量")] private Text _totalNumText;
    /// <summary>
    /// 当前选择数量
    /// </summary>
    [SerializeField, Tooltip("当前选择的数量Text")] private Text _currentChoseNumText;
    /// <summary>
    /// + 按钮
    /// </summary>
    [SerializeField] private HighLightButton _buttonPlus;
    [SerializeField] private GameObject _buttonPlusEnable;
    [SerializeField] private GameObject _buttonPlusDisable;
    
    /// <summary>
    /// - 按钮
    /// </summary>
    [SerializeField] private HighLightButton _buttonMinus;
    [SerializeField] private GameObject _buttonMinusEnable;
    [SerializeField] private GameObject _buttonMinusDisable;
    /// <summary>
    /// 描述文本
    /// </summary>
    [SerializeField,Tooltip("描述文本")] private Text _descText;
    /// <summary>
    /// 当前选择的数量
    /// </summary>
    private int _currentNum = 1;
    /// <summary>
    /// 最大可以选择的数量
    /// </summary>
    private int _maxNum;
    /// <summary>
    /// 当前的树信息
    /// </summary>
    private SpringTreeInfo _currentTreeInfo;
    
    /// <summary>
    /// Cached on first use by the treeDataModel property below. The user's current drop count is
    /// read through it each time and never copied into a field.
    /// </summary>
    private SpringTreeDataModel _treeDataModel;
    
    private SpringTreeDataModel treeDataModel
    {
        get
        {
            if (_treeDataModel == null)
            {
                _treeDataModel =
                    QuabeRex.Singleton<GameManager>.Instance.User.GetDataModel<SpringTreeDataModel>();
            }
            return _treeDataModel;
        }
    }
    
    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        // The data must be a SpringTreeInfo, or _currentTreeInfo becomes null and Init does
        // nothing. Init has to run before UpdateDisplay, because UpdateDisplay reads _maxNum.
        _currentTreeInfo = _popupPanelAnimInfo.data as SpringTreeInfo;
        Init();
        UpdateDisplay();
    }

    protected override void OnShowEffectDone()
    {
        base.OnShowEffectDone();
        // A null tree, or a tree that can no longer be watered, closes the picker right after it
        // appears.
        if (_currentTreeInfo == null || !SpringTreeController.instance.CanWaterTree(_currentTreeInfo.treeType))
        {
            CloseView(PopupPanelCloseType.Close);
        }
    }

    /// <summary>
    /// 初始化预制件中的数据
    /// </summary>
    void Init()
    {
        if (_currentTreeInfo != null)
        {
            RegisterEvents();
            // _maxNum is the number of drops still needed. For example, a tree needing 10 that
            // already has 4 gives 6. The starting choice is then capped by the drops owned: with 3
            // owned it starts at 3, with 0 owned it starts at 0.
            _maxNum = _currentTreeInfo.treeConfItem.luxuriantNeedWaterCount - _currentTreeInfo.waterCount;
            _currentNum = Mathf.Min(_maxNum,treeDataModel.waterCount);
            _totalNumText.text = treeDataModel.waterCount.ToString();
            // The format gets the tree's display name and _maxNum as its arguments.
            _descText.text = string.Format(LangConfig.Current.GetLangByKey("SpringSale_water_Content"), SpringTreeHelper.GetTreeDisplayName(_currentTreeInfo.treeType), _maxNum);
        }
    }
    
    void RegisterEvents()
    {
        UnregisterEvents();
        QuabeRex.EventManager.RegisterEvent(SpringTreeController.EventID_Close, OnSpringTreeClosed);
        QuabeRex.EventManager.RegisterEvent<SpringTreeType>(SpringTreeController.EventID_TreeTimeOut, OnSpringTreeTreeTimeOut);
    }
    void OnSpringTreeClosed()
    {
        CloseView(PopupPanelCloseType.Close);
    }
    
    void OnSpringTreeTreeTimeOut(SpringTreeType treeType)
    {
        // Only the timeout of the tree being watered closes the picker. Timeouts of other trees
        // are ignored.
        if(_currentTreeInfo != null && treeType == _currentTreeInfo.treeType)
        {
            CloseView(PopupPanelCloseType.Close);
        }
    }
    void UnregisterEvents()
    {
        QuabeRex.EventManager.UnregisterEvent(SpringTreeController.EventID_Close, OnSpringTreeClosed);
        QuabeRex.EventManager.UnregisterEvent<SpringTreeType>(SpringTreeController.EventID_TreeTimeOut, OnSpringTreeTreeTimeOut);
    }
    /// <summary>
    /// 关闭界面
    /// </summary>
    /// <param name="closeType"></param>
    void CloseView(PopupPanelCloseType closeType)
    {
        // Handlers are removed before the hide, on every close path.
        UnregisterEvents();
        PopupPanelManager.Current.HideSpringTreeChoseWaterBox(this, closeType);
    }
    /// <summary>
    /// 更新UI显示
    /// </summary>
    void UpdateDisplay()
    {
        // The plus button's limit is the smaller of the tree's need and the drops owned. With
        // _maxNum 6 and 3 owned, plus is disabled at a choice of 3. Minus is enabled only above 1,
        // so a choice of 0 or 1 shows minus as disabled.
        int tempMaxNum = Mathf.Min(_maxNum,treeDataModel.waterCount);
        _currentChoseNumText.text = _currentNum.ToString();
        _buttonPlus.enabled = _currentNum < tempMaxNum;
        _buttonPlusDisable.SetActive(!_buttonPlus.enabled);
        _buttonPlusEnable.SetActive(_buttonPlus.enabled);
        
        _buttonMinus.enabled = _currentNum > 1;
        _buttonMinusDisable.SetActive(!_buttonMinus.enabled);
        _buttonMinusEnable.SetActive(_buttonMinus.enabled);
    }
    public void OnClickClose()
    {
        // base.CanEscape is called instead of the override, because the override would close the
        // panel as a side effect.
        if (!base.CanEscape())
        {
            return;
        }
        CloseView(PopupPanelCloseType.Close);
    }
    public void OnClickConfirm()
    {
        if (!base.CanEscape())
        {
            return;
        }
        if (_currentTreeInfo == null)
        {
            MTDebug.LogError("_currentTreeInfo is null!");
            CloseView(PopupPanelCloseType.OK);
            return;
        }
        // If the tree can no longer be watered, the click is ignored and the picker stays open.
        if(!SpringTreeController.instance.CanWaterTree(_currentTreeInfo.treeType))
        {
            return;
        }

        int totalNum = treeDataModel.waterCount;
        // The owned count is read again here, because it may have changed while the picker was
        // open. An out-of-range choice is logged and the panel closes without watering.
        if (_currentNum > _maxNum || _currentNum > totalNum)
        {
            MTDebug.LogError(string.Format("当前选则数量太大，选择{0}滴，最大可浇水{1},总共有{2}滴水",_currentNum,_maxNum,totalNum));
            CloseView(PopupPanelCloseType.OK);
            return;
        }
        SpringTreeMapController.Current.WaterTree(_currentTreeInfo.treeType, _currentNum);
        CloseView(PopupPanelCloseType.OK);
    }
    /// <summary>
    /// 点击加号
    /// </summary>
    public void OnClickPlus()
    {
        SoundManager.Instance.PlaySoundBundle(ResPath.Spring_Sale_Add_Point_Sound,0);
        _currentNum++;
        int totalNum = treeDataModel.waterCount;
        // Clamps to the smaller of the limit and the drops owned. With a limit of 6 and 3 owned,
        // going from 3 to 4 is pulled back to 3.
        if (_currentNum >= Mathf.Min(_maxNum, totalNum))
        {
            _currentNum = Mathf.Min(_maxNum, totalNum);
        }
        UpdateDisplay();
    }
    /// <summary>
    /// 点击减号
    /// </summary>
    public void OnClickMinus()
    {
        SoundManager.Instance.PlaySoundBundle(ResPath.Spring_Sale_Add_Point_Sound,0);
        _currentNum--;
        // The floor is 1, so the minus button can never pick zero drops.
        if (_currentNum <= 0)
        {
            _currentNum = 1;
        }
        UpdateDisplay();
    }

    public override bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        CloseView(PopupPanelCloseType.Close);
        return true;
    }
}
