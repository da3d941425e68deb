/*
 * Avatar picker popup. Each child of the avatars container is a clickable avatar, wired up in
 * Awake and unwired in OnDestroy. A click stores a 1-based avatar id taken from the child's
 * sibling order and moves the selection indicator onto that child. Escape closes the popup through
 * the panel manager.
 */
using UnityEngine;

public class ChooseAvatarBox : PopupPanel
{
    [SerializeField]
    private Transform _selectedIndicator;
    [SerializeField]
    private Transform _avatars;

    protected override void Awake()
    {
        base.Awake();

        for (int i = 0; i < _avatars.childCount; i++)
        {
            EventTriggerListener.Get(_avatars.GetChild(i).gameObject).onClick += OnAvatarSelected;
        }
    }

    protected override void OnDestroy()
    {
        for (int i = 0; i < _avatars.childCount; i++)
        {
            EventTriggerListener.Get(_avatars.GetChild(i).gameObject).onClick -= OnAvatarSelected;
        }

        base.OnDestroy();
    }

    protected override void OnShowEffectStart()
    {
        base.OnShowEffectStart();
        UpdateView();
    }

    public void OnAvatarSelected(GameObject target)
    {
        // The id is the sibling index plus one, so the third child (index 2) stores 3.
        GameManager.Instance.User.avataId = target.transform.GetSiblingIndex() + 1;
        UpdateView();
    }

    public void Close()
    {
        PopupPanelManager.Current.HideChooseAvatarBox(this);
    }

    override public bool CanEscape()
    {
        if (!base.CanEscape())
        {
            return false;
        }
        Close();
        return true;
    }

    void UpdateView()
    {
        var avataId = GameManager.Instance.User.avataId;
        // The stored avatar id must be between 1 and the number of children, or GetChild fails.
        _selectedIndicator.SetParent(_avatars.GetChild(avataId - 1), false);
    }
}
