using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Joins the views of a layer that covers many cells (red carpet) into one smooth surface: for
/// each cell with a view it puts a piece whose asset id is the mask of its neighbours that have
/// one too (1 up, 2 right, 4 down, 8 left), under the layer's holder.
/// </summary>
public abstract class BaseSmoothGrid
{
    static readonly int[] DROWS = new int[] { 1, 0, -1, 0 };
    static readonly int[] DCOLS = new int[] { 0, 1, 0, -1 };

    private Dictionary<GridPosition, ItemView> _views;
    private Dictionary<GridPosition, GameObject> _pieces;

    protected BaseSmoothGrid()
    {
    }

    protected void Init()
    {
        _views = new Dictionary<GridPosition, ItemView>();
        _pieces = new Dictionary<GridPosition, GameObject>();
    }

    protected abstract Transform Holder { get; }

    protected abstract string GetAssetPath(int assetID);

    protected abstract void PlayAnimation(GameObject obj);

    public void AddView(GridPosition pos, ItemView view)
    {
        _views[pos] = view;
        UpdateView(pos);
    }

    public void RemoveView(GridPosition pos)
    {
        _views.Remove(pos);
        UpdateView(pos);
    }

    /// <summary>Puts the right pieces at pos and its four neighbours again.</summary>
    public void UpdateView(GridPosition pos)
    {
        UpdatePiece(pos);
        for (int i = 0; i < 4; i++)
        {
            UpdatePiece(pos.Add(DROWS[i], DCOLS[i]));
        }
    }

    void UpdatePiece(GridPosition pos)
    {
        GameObject old;
        if (_pieces.TryGetValue(pos, out old))
        {
            _pieces.Remove(pos);
            if (old != null)
            {
                Object.Destroy(old);
            }
        }
        if (!_views.ContainsKey(pos))
        {
            return;
        }
        int mask = 0;
        for (int i = 0; i < 4; i++)
        {
            if (_views.ContainsKey(pos.Add(DROWS[i], DCOLS[i])))
            {
                mask |= 1 << i;
            }
        }
        GameObject piece = AssetUtility.InstantiatePrefab(GetAssetPath(mask));
        if (piece == null)
        {
            return;
        }
        Transform holder = Holder;
        if (holder != null)
        {
            piece.transform.SetParent(holder, false);
        }
        piece.transform.localPosition = new Vector3(pos.col, pos.row, 0f);
        _pieces[pos] = piece;
        PlayAnimation(piece);
    }
}
