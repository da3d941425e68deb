/*
 * Shows one friend row in SendMessageBox with a toggleable selection. The selection is stored in
 * the Info object, so it stays with that Info when a row is given another one, and OnSelectChanged
 * flips it and calls the box's OnItemSelectedChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class SendMessageItem : MonoBehaviour
{
    public GameObject selectView;
    public HeadIcon headIcon;
    public Text fullName;
    [HideInInspector]
    public SendMessageBox box;

    private Info _info;

    public Info info
    {
        get { return _info; }
        set
        {
            // Assigning the same Info again skips the redraw. A null friend clears the name and
            // leaves the head icon untouched.
            if (_info == value)
                return;

            _info = value;
            this.SetSelected(info.selected);

            UserModel user = GameManager.Instance.User;
            FriendModel friend = info.friendModel;
            fullName.text = friend == null ? string.Empty : friend.AutomaticName;
            if (friend != null)
                headIcon.SetFaceBookId(friend.FbId, Tracker.GetFacebookPicLocation.SendOrRequestEnergyPanel, friend.AvatarId);
        }
    }

    public void SetSelected(bool selected)
    {
        info.selected = selected;
        selectView.SetActive(selected);
    }

    public void OnSelectChanged()
    {
        info.selected = !info.selected;
        selectView.SetActive(info.selected);
        box.OnItemSelectedChanged();
    }

    public class Info
    {
        public FriendModel friendModel;

        public bool selected;
        public int index;

        public Info(int index, FriendModel friendModel, bool selected)
        {
            this.friendModel = friendModel;
            this.index = index;
            this.selected = selected;
        }

    }
}
