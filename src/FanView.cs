/*
 * Shows a fan on the grid cell given by its cell model. InitModel must run before InitView, which
 * reads the model and cell direction. InitView places, scales and rotates the fan, then hides it
 * until Show plays its entrance.
 */
using UnityEngine;
using QuabeRex.Utils;
using QuabeRex.Actions;

public class FanView : ItemView
{
    private CellModel _cellModel;
    private Vector3 _initScale;

    public void InitModel(CellModel cellModel)
    {
        this._cellModel = cellModel;
        var model = new FanModel(cellModel);
        this.model = model;
    }

    protected override void InitView()
    {
        base.InitView();
        this.anim.CloseAutoCheck();
        this.gameObject.name = "Fan." + model.row.ToString() + "_" + model.col.ToString();

        var t = this.gameObject.transform;
        t.localPosition = new Vector3(model.col, model.row, 0f);
        t.transform.localScale = new Vector3(0.61f, 0.61f, 1f);
        // Any other direction, such as down, keeps rotation 0.
        if(_cellModel.direction == Vector2.up)
        {
            t.localEulerAngles = new Vector3(0f, 0f, 180f);
        }
        else if(_cellModel.direction == Vector2.left)
        {
            t.localEulerAngles = new Vector3(0f, 0f, 270f);
        }
        else if(_cellModel.direction == Vector2.right)
        {
            t.localEulerAngles = new Vector3(0f, 0f, 90f);
        }

        _initScale = this.gameObject.transform.localScale;

        this.gameObject.SetActive(false);
    }

    public override void UpdateHolder(Grid grid)
    {
        base.UpdateHolder(grid);
        var holderType = GridHolderType.OutElements;
        // Fans go in the holder for elements outside the grid.
        grid.GetHolder(holderType).AddChild(this.transform, false);
        AdjustZOrder(grid);
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        ShowAnim("in", false, 0f, true);
        
        // Queued after "in": "open" plays once, then "still" loops.
        this.AddAnim("open", false, 0f);
        this.AddAnim("still", true, 0f);
    }
}
