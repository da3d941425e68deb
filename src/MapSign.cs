/*
 * Shows the player's name on a text label over the current skin. The label is hidden whenever no
 * skin is shown or a non-idle Spine animation is playing. The class listens to the Spine animation
 * state of the current skin, moving its handlers when the skin changes, and it refreshes on the
 * name-changed event registered in Awake.
 */
using QuabeRex;
using QuabeRex.Actions;
using QuabeRex.Utils;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public class MapSign : MapEnviromentObject
{
    private SkeletonAnimation _currSkeletonAnimation;
    private bool _isAniming = false;

    public bool IsAniming
    {
        get { return _isAniming; }
        set
        {
            _isAniming = value;
            UpdateNameView();
        }
    }
    public Text signText;
    protected override void  Awake()
    {
        base.Awake();
        EventManager.RegisterEvent(UserModel.OBJECT_NAME_CHANGED, OnObjectNameChanged);
     }




	public override void SetSkin (int index)
	{
		base.SetSkin (index);

        SkeletonAnimation sa = null;

        if (CurrSkin != null)
        {
            sa = CurrSkin.GetComponentInChildren<SkeletonAnimation>();
        }

        // Handlers move from the old skeleton to the new one, so events from a replaced skin stop
        // toggling the label. The flag resets because the new skin has not started anything yet.
        if (_currSkeletonAnimation != sa)
        {
            _isAniming = false;
            if (_currSkeletonAnimation != null)
            {
                _currSkeletonAnimation.AnimationState.Complete -= OnAnimComplete;
                _currSkeletonAnimation.AnimationState.Start -= OnAnimStart;
            }

            _currSkeletonAnimation = sa;
            if (_currSkeletonAnimation != null)
            {
                _currSkeletonAnimation.AnimationState.Complete += OnAnimComplete;
                _currSkeletonAnimation.AnimationState.Start += OnAnimStart;
            }
        }

        UpdateNameView();
        
	}

    public void OnAnimStart(TrackEntry trackEntry)
    {
        // Animations whose name contains "still" count as idle, so the label stays visible while
        // they play.
        IsAniming = !trackEntry.animation.Name.Contains("still");
    }
    public void OnAnimComplete(TrackEntry trackEntry)
    {
        IsAniming = false;
    }

    private void OnObjectNameChanged()
    {
        UpdateNameView();
    }

    public void UpdateNameView()
    {
        // A negative skin index means no skin is shown, so the label is hidden as well.
        signText.gameObject.SetActive(this.CurrentSkinIndex >= 0 && !_isAniming);

        signText.text = MapManager.Current.User.PlayerName;
    }

    protected override void OnDestroy()
    {
        EventManager.UnregisterEvent(UserModel.OBJECT_NAME_CHANGED, OnObjectNameChanged);
    }

}
