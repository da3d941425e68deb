/*
 * Displays the user's level as CurrMaxLevel plus one and refreshes it whenever the UserLevel model
 * key notifies. Awake binds after base.Awake and renders once, and OnDestroy unbinds. Subclasses
 * can override GetLevelContentForUser to change the text.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class LevelPropertyView : PropertyView<int>
{
    [SerializeField]
    private Text _propertyText;

    [SerializeField]
    private int _userDataValue;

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

    /// <summary>
    /// 当用户关卡发生变化
    /// </summary>
    public void OnInfoChanged(object changeValue)
    {
        UpdateView();
    }

    /// <summary>
    /// 更新视图
    /// </summary>
    public void UpdateView()
    {
        // Example: CurrMaxLevel 4 shows 5. If the manager or user is missing, the serialized
        // _userDataValue is kept and still displayed.
        if (GameManager.Instance != null && GameManager.Instance.User != null)
        {
            // 用户关卡数
            UserDataValue = GameManager.Instance.User.CurrMaxLevel + 1;
        }

        // With no text reference the view only logs an error, though the value has already been
        // updated.
        if(PropertyTextUI == null)
        {
            MTDebug.LogError("[LevelPropertyView] UI引用丢失");
            return;
        }

        PropertyTextUI.text = GetLevelContentForUser();
    }

    public virtual string GetLevelContentForUser()
    {
        return string.Format("{0}", UserDataValue);
    }

    protected override void Awake()
    {
        base.Awake();
        //将用户关卡绑定到属性栏上
        ModelBinder.BindProp(ModelPropKey.UserLevel.ToString(), OnInfoChanged);
        UpdateView();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        ModelBinder.UnbindProp(ModelPropKey.UserLevel.ToString(), OnInfoChanged);
    }
}
