using UnityEngine;

/// <summary>
/// Puts every renderer under this object on one sorting layer and order, so that objects moved
/// under it draw with it; Refresh applies it again after children are added.
/// </summary>
public class SortingLayerHelper : MonoBehaviour
{
    public string sortingLayerName = "Default";
    public int sortingOrder;

    private void Start()
    {
        Refresh();
    }

    public void Refresh()
    {
        foreach (Renderer r in GetComponentsInChildren<Renderer>(true))
        {
            r.sortingLayerName = sortingLayerName;
            r.sortingOrder = sortingOrder;
        }
    }
}
