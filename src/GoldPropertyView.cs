/*
 * Shows the user's cash in a text label, minus any delayed amounts whose Check is still false, so
 * the shown number can lag behind the stored cash. Awake hooks UpdateView to the UserCash model
 * key and to the base class's delay-info change event, and hooks PlayArrivedAni to delay
 * completion; OnDestroy removes the same handlers. PlayArrivedAni swaps the static icon for a
 * Spine animation and sets a countdown that Update uses to swap back. GetPropFlyTargetPos gives
 * the world point flying effects should aim at.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;
using Spine.Unity;

public class GoldPropertyView : PropertyView<int>
{
	public Text text;
    public GameObject goldPlusView;
    public Transform icon;
    private SkeletonGraphic _iconAnim;
    private float _animationOverRemainTime;
    [SerializeField]
    private GameObject _iconUI;

    private UIElementEffect _effectView;

    public int UserDataValue { get; private set; }

    protected override void Awake()
    {
        //注入delay完成后的动作
        onDelayComplete += PlayArrivedAni;
        onDelayInfoChanged += UpdateView;
        _iconAnim = icon.GetComponent<SkeletonGraphic>();
        ModelBinder.BindProp(ModelPropKey.UserCash.ToString(), OnInfoChanged);
        // Resting state: the static icon is visible and the Spine icon is hidden until an arrival
        // plays.
        _iconUI.SetActive(true);
        _iconAnim.gameObject.SetActive(false);
        _effectView = GetComponent<UIElementEffect>();
        base.Awake();
        // Fills the label once at startup so it doesn't wait for the first change notification.
        UpdateView();
    }

    protected override void OnDestroy()
    {
        onDelayComplete -= PlayArrivedAni;
        onDelayInfoChanged -= UpdateView; 
        ModelBinder.UnbindProp(ModelPropKey.UserCash.ToString(), OnInfoChanged);
        base.OnDestroy();
    }

    public void OnGoldPlusClick()
    {
        if (goldPlusView.activeSelf)
        {
            DiamondShopBoxInfo info = new DiamondShopBoxInfo(PaySourceVia.UserBar, null, null);
            PopupPanelManager.Current.ShowDiamondShopBox(info, false);
        }
    }
    /// <summary>
    /// 播放动画
    /// </summary>
    public void PlayArrivedAni()
    {
        if(_iconAnim != null)
        {
            _iconAnim.gameObject.SetActive(true);
            // With no animation state the Spine object is hidden again and the static icon stays;
            // the particle and sound below still play.
            if(_iconAnim.AnimationState == null)
            {
                _iconAnim.gameObject.SetActive(false);
            }else
            {
                _iconUI.SetActive(false);
                _iconAnim.AnimationState.SetAnimation(0, "gold_arrived", false);
                // Update waits this long before restoring the static icon; each call resets it, so
                // a second arrival restarts the countdown.
                _animationOverRemainTime = 0.667f;
            }
        }
        var effect = AssetUtility.InstantiatePrefab("Effects/Particle/Gold/Gold_arrived", true, true, true);
        effect.transform.position = icon.position;
        // The particle instance is handed back through PoolDestroy after one second.
        AssetUtility.PoolDestroy(effect, 1f, false);
        SoundManager.Instance.GainCoins();
    }

    public void OnInfoChanged(object changeValue)
    {
        UpdateView();
    }

    public void UpdateView()
    {
        UserModel user = GameManager.Instance.User;
        if (user == null) 
            return;
        UserDataValue = user.Cash;

        // 判断delay是否展示元素，如果为否，则减去对应的值
        foreach (PropertyViewDelayInfo<int> delayInfo in DelayInfo)
        {
            // Example: cash 500 with one pending delay of 100 whose Check is false shows 400; once
            // it checks true, 500 shows.
            if (!delayInfo.Check())
            {
                UserDataValue -= delayInfo.Value;
            }
        }

        text.text = StringUtil.FormatNum(UserDataValue, 6);
    }

    protected override void Update()
    {
        base.Update();
        if(_animationOverRemainTime > 0)
        {
            _animationOverRemainTime -= Time.deltaTime;
            if(_animationOverRemainTime <= 0)
            {
                _iconUI.SetActive(true);
                _iconAnim.gameObject.SetActive(false);
            }
        }
    }

    public Vector3 GetPropFlyTargetPos()
    {
        // 特效需要返回效果动画后的数量图标的位置作为目的地
        Vector3 iconLocalPosition = icon.localPosition;
        if (_effectView != null)
        {
            // Removes the offset UIElementEffect currently applies, so the target is the icon's
            // rest spot; current (5,0) and original (2,0) subtract (3,0).
            iconLocalPosition -= _effectView.EffectViewCurrLocalPosition - _effectView.EffectViewOriginalLocalPosition;
        }
        // localPosition is in the parent's space, so the parent converts it to world space.
        return icon.parent.TransformPoint(iconLocalPosition);
    }
}
