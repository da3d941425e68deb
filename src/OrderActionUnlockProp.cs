/// <summary>
/// Order action that returns false in an activity map or a non-Normal map environment; otherwise it
/// unregisters itself and looks for a prop first unlocked at the user's max level. FirstUnlock is
/// true when IsPropUnlock holds at max level 12 but not at 11. Start props 1–3 are checked first,
/// then props 1–6. A match whose box was not yet shown is marked shown. If its tutorial is
/// incomplete, a claim box opens with category 1 for start props or 2 for props, plus its initial
/// count, and true is returned; a match with a finished tutorial is only marked.
/// </summary>
public class OrderActionUnlockProp : IOrderAction
{
    //獲取新道具
    public OrderActionUnlockProp()
    { }

    public IOrderActionType CurrOrderActionType()
    {
        return IOrderActionType.UnlockProp;
    }
    bool StartPropTutorCompeleted(StartPropType type)
    {
        switch (type)
        {
            case StartPropType.Stripe:
                return GameManager.Instance.User.IsCompletedTutorialId(GameConfig.TUTOR_ID_START_PROP_STRIP);
            case StartPropType.Square:
                return GameManager.Instance.User.IsCompletedTutorialId(GameConfig.TUTOR_ID_START_PROP_SQUARE);
            case StartPropType.ColorBomb:
                return GameManager.Instance.User.IsCompletedTutorialId(GameConfig.TUTOR_ID_START_PROP_COLOR);
            default:
                return false;
        }
    }
    public bool Execute()
    {        if ((GameManager.Instance.CurrSceneType == SceneType.MapScene) && (HopEnvController.Current.Status != HopEnvStatus.Normal))
        {            return false;        }        if (GameManager.Instance.IsActivityMap())        {            return false;        }

		OrderActionManager.UnRegisterAction(this); //執行反註冊

        // Get Start props info
        var commonData = (GameManager.Instance.User.GetDataModel<UserCommonDataModel>());
        if(commonData == null)
        {
            MTDebug.LogError("OrderActionUnlockProp CommonData is null!");
            return false;
        }

        for (int i = 1; i < 4; i++)
        {
            var startPropIndex = (StartPropType)i;
            var sysId = UserModel.GetSystemId(SysteItemType.StartProp, startPropIndex);
            var isPropShowBoxed = commonData.IsPropBoxShowed(sysId);

            if (FirstUnlock(startPropIndex) && !isPropShowBoxed)
            {
                commonData.PropBoxShowed(sysId);

                var isTutor = StartPropTutorCompeleted(startPropIndex);
                if (!isTutor) 
                {
                    var initNum = PropConfig.Current.GetPropInitNum(startPropIndex);
                    PopupPanelManager.Current.ShowPropClaimBox(new PropClaimInfo(i, 1, initNum));
                    return true;
                }
            }
        }

        // Get Props info
        for (int i = 1; i < 7; i++)
        {
            var propsTypeIndex = (PropsType)i;
            var sysId = UserModel.GetSystemId(SysteItemType.Prop, propsTypeIndex);
            var isPropShowBoxed = commonData.IsPropBoxShowed(sysId);

            if ( FirstUnlock(propsTypeIndex) && !isPropShowBoxed)
            {
                commonData.PropBoxShowed(sysId);
                
                var isTutor = commonData.IsPropTutorCompleted(propsTypeIndex);
                if (!isTutor) 
                {
                    var initNum = PropConfig.Current.GetPropInitNum(propsTypeIndex);
                    PopupPanelManager.Current.ShowPropClaimBox(new PropClaimInfo(i, 2, initNum));
                    return true;
                }
            }
        }
        return false;
    }
    
    private bool FirstUnlock (object propType)
    {
        var unlock = PropConfig.Current.IsPropUnlock(propType, GameManager.Instance.User.CurrMaxLevel);
        unlock = unlock && !(PropConfig.Current.IsPropUnlock(propType, GameManager.Instance.User.CurrMaxLevel-1));
        return unlock;
    }
}
