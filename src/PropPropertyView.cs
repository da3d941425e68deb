/*
 * Shows how many of one prop type, chosen in the inspector, the user holds. Awake binds
 * OnValueChanged to the UserProps key and calls it once. Each notification reads the count from
 * the user model again before redrawing, and OnDestroy unbinds.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class PropPropertyView : PropertyView<int>
{
    [SerializeField]
    private Text _propertyText;

    [SerializeField]
    private int _userDataValue;

    [SerializeField]
    private PropsType _selfPropType;

    public Text PropertyTextUI
    {
        get
        {
            return _propertyText;
        }

        private set
        {
            _propertyText = value;
        }
    }

    public int UserDataValue
    {
        get
        {
            return _userDataValue;
        }

        private set
        {
            _userDataValue = value;
        }
    }

    public PropsType SelfPropType
    {
        get
        {
            return _selfPropType;
        }

        private set
        {
            _selfPropType = value;
        }
    }

    /// <summary>
    /// 当用户道具发生变化
    /// </summary>
    public void OnValueChanged(object changeValue)
    {
        // The sync must come first because UpdateView only renders the cached UserDataValue.
        SyncPropData();
        UpdateView();
    }

    private void SyncPropData()
    {
        // The count comes from the user model, not from the notification argument, which is
        // ignored.
        UserDataValue = GameManager.Instance.User.GetProp(SelfPropType, true);
    }

    /// <summary>
    /// 更新视图
    /// </summary>
    public void UpdateView()
    {
        // 用户道具数量

        if(PropertyTextUI != null)
            PropertyTextUI.text = UserDataValue.ToString();
    }

    protected override void Awake()
    {
        base.Awake();

        // 将用户道具数量绑定到属性栏上
        ModelBinder.BindProp(ModelPropKey.UserProps.ToString(), OnValueChanged);
        // Passing null is harmless since the argument is never read.
        OnValueChanged(null);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        ModelBinder.UnbindProp(ModelPropKey.UserProps.ToString(), OnValueChanged);
    }
}
