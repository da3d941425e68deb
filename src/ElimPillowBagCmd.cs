/*
 * Plays a pillow-bag element's plank effect for the given target index and finishes once the
 * duration returned by the view has passed. Start does nothing. The first Update starts the effect
 * and clears the element from its cell, and later updates count down.
 */
using UnityEngine;


public class ElimPillowBagCmd : ElimElementCmd
{
    ElementPillowBagView _pillowBagView = null;
    ElementModel _pillowBagModel;

    GridModel _grid;
    CellModel _cell;

    /// <summary>
    /// The inline comment gives the index layout for the sides.
    /// </summary>
    int _targetIndex = -1; // 0,1 top; 2,3 bottom; 4,5 left; 6,7 right;
    bool _isPlayAniming = false;  //播放动画时 状态 

    float _elimitLeftTime = 0f;
    
    public ElimPillowBagCmd(ElementModel model,
        int targetIndex = -1) : base( model, targetIndex)
    {
        _pillowBagModel = model;
        _targetIndex = targetIndex;

        _pillowBagView = LevelController.Current.currGridView.GetElement(model) as ElementPillowBagView;
        _cell = LevelController.Current.level.currentGrid.GetCellAt(_pillowBagModel.row, _pillowBagModel.col);
    }

    public override void Start()
    {
    }

    public override void Update(float deltaTime)
    {
        if (_isPlayAniming)
        {
            _elimitLeftTime -= deltaTime;
            if (_elimitLeftTime <= 0f)
            {
                    Done();
                _isPlayAniming = false;
            }
        }
        else
        {
            if ( _targetIndex < 0 )
            {
                Done();
            }

             _elimitLeftTime = _pillowBagView.ShowElimPlankEffect(_targetIndex);
             _isPlayAniming = true;

            // The cell's element reference is cleared as soon as the effect starts, while the view
            // keeps animating.
            _cell.element = null;
           
        }
    }
}
