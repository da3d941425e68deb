/*
 * Corner item rules for foam: a cell counts when it is active and holds an element flagged cotton
 * candy. Each id loads its own foam prefab; for example, id 3 loads Level/Foam/Foam3.
 */
using UnityEngine;

public class FoamCornerItemChecker : CornerItemChecker 
{
    public override ElementType BundleType()
    {
        return ElementType.CottonCandy;
    }

    public FoamCornerItemChecker(GridModel grid) : base(grid) {}

    public override bool VerifyCornerItem(int row, int col)
    {
        var cell = _grid.GetActiveCellAt(row, col);
        if (cell != null && cell.HasElement() && cell.element.isCottonCandy == true) {
            return true;
        }
        return false;
    }

    public override GameObject CreateCornerItem(int id)
    {
        var resource = "Level/Foam/Foam" + id;
        var obj = AssetUtility.InstantiatePrefab(resource);
        return obj;
    }
}
