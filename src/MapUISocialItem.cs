/*
 * Fills in one friend row of the map social panel: avatar, name, max level, gift state,
 * best-friend frame and delete buttons. Assigning the model sets the model's
 * waitingServerOverEvent to RefreshGiftState, so the server's reply to a gift request redraws this
 * row. Sending a gift disables the button and marks the model as waiting. Deleting a friend goes
 * through a yes/no alert, and only confirming it removes the friend on the server and from the
 * owning MapUISocial box.
 */
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;
using QuabeRex;
using System;

public class MapUISocialItem : MonoBehaviour 
{
    FriendModel _model;

    public int index = 0;
    [HideInInspector]
    public MapUISocial box;

    public HeadIcon headIcon;
    public Text fullName;
    public Text levelText;
    public Button sendGiftButton;
    public GameObject sendedObj;
    public Button visitButton, deleteButton;
    public GameObject frameNormalFriend, frameBestFriend;
    public Button deleteButtonBest;
    static Action cachedAction = null; 

    void Awake() 
    {
        // The button is disabled and WaitingServer is set before the request is sent, so
        // RefreshGiftState keeps the button non-interactable until the wait ends.
        sendGiftButton.onClick.AddListener(delegate()
        {
            if (NetworkStatus.Instance.IsConnectivityWithFailedNotice())
            {
                sendGiftButton.interactable = false;

                model.WaitingServer = true;
                GameManager.Instance.User.SendGift(model, SysteItemType.Energy, 0,SocialTrackSource.SocialPanel);
            }
        });

        visitButton.onClick.AddListener(delegate() 
        {
            HopEnvController.Current.StartVisit(model.Id); 
        });
    }

    public void DeleteFriend()
    {
        AlertInfo ai = new AlertInfo();
        ai.content = LangConfig.Current.GetLangByKey("delete_nonfacebook_neighbor_confirm", model.AutomaticName);
        ai.escapeEvent = delegate() { };
        // Only the confirm path deletes the friend, and it updates both the server and the owning
        // list; escaping does nothing.
        ai.onEnsure = delegate ()
        {
            GameServerHelper.Instance.DeleteFriend(model);
            box.DeleteFriend(model);
        };
        PopupPanelManager.Current.ShowAlert(PopupPanelType.Default, ai, AlertType.YesAndNo);

    }

    public void RefreshGiftState()
    {
        // Unity's overloaded equality is true once the component is destroyed, so a late server
        // callback returns early instead of touching destroyed objects.
        if (this == null) return;
        if (model.GiftSended)
        {
            sendedObj.SetActive(true);
            sendGiftButton.gameObject.SetActive(false);
        }
        else
        {
            sendedObj.SetActive(false);
            sendGiftButton.gameObject.SetActive(true);
            // Even when the button is shown, it stays disabled while the model still waits on the
            // server.
            sendGiftButton.interactable = !model.WaitingServer;
        }
    }

    public void UpdateUI()
    {
        RefreshGiftState();
        if (model.Id == GameManager.Instance.User.bestFriendUid)
        {
            frameBestFriend.SetActive(true);
            frameNormalFriend.SetActive(false);
        }
        else
        {
            frameBestFriend.SetActive(false);
            frameNormalFriend.SetActive(true);
        }

        headIcon.SetFaceBookId(model.FbId, Tracker.GetFacebookPicLocation.SocialPanel,model.AvatarId);
        fullName.text = model.AutomaticName;
        levelText.text = "" + model.MaxLevel;

        // A Facebook friend shows no delete button. A best friend shows only the best-frame delete
        // button. Any other friend shows the normal one.
        if (model.IsFbFriend)
        {
            deleteButton.gameObject.SetActive(false);
            deleteButtonBest.gameObject.SetActive(false);
        }
        else if (model.Id == GameManager.Instance.User.bestFriendUid)
        {
            deleteButton.gameObject.SetActive(false);
            deleteButtonBest.gameObject.SetActive(true);
        }
        else
        {
            deleteButton.gameObject.SetActive(true);
            deleteButtonBest.gameObject.SetActive(false);
        }
        deleteButton.gameObject.SetActive(!model.IsFbFriend);
    }

    public  FriendModel model { 
        get { return _model; } 
    
        // This is an assignment, not a subscription, so the model calls back only the item it was
        // last given to.
        set {  _model = value; _model.waitingServerOverEvent = WatingServerOver; }    
    }

    void WatingServerOver()
    {
        RefreshGiftState();
    }
}
