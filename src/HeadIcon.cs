using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's head: the Facebook picture when the player has one loaded, else the avatar the
/// player chose (the children of avatars, avatar id 1 first).
/// </summary>
public class HeadIcon : MonoBehaviour
{
    [SerializeField]
    private Transform _avatars;
    [SerializeField]
    private RawImage _fbPicture;

    public void SetFaceBookId(string fbId, Tracker.GetFacebookPicLocation location, int avatarId)
    {
        // No picture is fetched off this machine (fbId names it), so the avatar stands in for it.
        if (_fbPicture != null)
        {
            _fbPicture.gameObject.SetActive(false);
        }
        if (_avatars == null)
        {
            return;
        }
        int index = Mathf.Clamp(avatarId, 1, Mathf.Max(1, _avatars.childCount)) - 1;
        for (int i = 0; i < _avatars.childCount; i++)
        {
            _avatars.GetChild(i).gameObject.SetActive(i == index);
        }
    }
}
