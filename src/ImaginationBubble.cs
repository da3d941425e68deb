using QuabeRex;
using UnityEngine;

/// <summary>
/// A thought bubble with a picture in it. A bubble given a click argument stays until stopped,
/// and a tap on it sends OnClickEvent with that argument.
/// </summary>
public class ImaginationBubble : UIBubbleBase
{
    public const string OnClickEvent = "ImaginationBubble.OnClickEvent";

    [SerializeField]
    private Transform _imageRoot;

    private string _clickArg = string.Empty;

    /// <summary>
    /// Shows the picture of the prefab at imagePath.
    /// </summary>
    public void Image(float delay, string imagePath, bool force, bool usePadding, string clickArg)
    {
        if (IsShowing && !force)
        {
            return;
        }
        Image(delay, AssetUtility.InstantiatePrefab(imagePath), force, usePadding, clickArg);
    }

    public void Image(float delay, GameObject icon, bool force, bool usePadding, string clickArg)
    {
        if (IsShowing && !force)
        {
            return;
        }
        Transform root = _imageRoot != null ? _imageRoot : transform;
        for (int i = root.childCount - 1; i >= 0; i--)
        {
            Destroy(root.GetChild(i).gameObject);
        }
        if (icon != null)
        {
            icon.transform.SetParent(root, false);
        }
        _clickArg = clickArg ?? string.Empty;
        Begin(delay, usePadding, !string.IsNullOrEmpty(_clickArg));
    }

    public void OnClick()
    {
        EventManager.ExecuteEvent<string>(OnClickEvent, _clickArg);
    }
}
