using Spine.Unity;
using UnityEngine;

/// <summary>
/// The letter screen of a cutscene: Show(spine) shows it with the letter's Spine animation turned on;
/// the player's close click hides it, which ends the cutscene item that showed it.
/// </summary>
public class Letter : ContentUIBase<Letter>
{
    private SkeletonAnimation _spine;

    public void Show(SkeletonAnimation spine)
    {
        Show();
        _spine = spine;
        if (_spine != null)
        {
            _spine.gameObject.SetActive(true);
        }
    }

    public override void Hide()
    {
        if (_spine != null)
        {
            _spine.gameObject.SetActive(false);
            _spine = null;
        }
        base.Hide();
    }

    public void OnCloseClick()
    {
        Hide();
    }
}
