using UnityEngine;

/// <summary>
/// The description bubble of a start prop in the level's start box: shown for one prop at a time,
/// with the prop's description text.
/// </summary>
public class StartPropDes : MonoBehaviour
{
    public UITextLanguagePropDes des;

    public void Show(StartPropModel model)
    {
        if (des != null)
        {
            des.SetProp(model.type);
        }
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
