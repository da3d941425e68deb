/*
 * Resets HP in the constructor, so the clocks are refilled as soon as the command is built rather
 * than when it starts. Update then finishes on the first frame.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Resets the given cuckoo clocks to their maximum HP.
/// </summary>
public class ResetCuckooClockCmd : BaseCommand 
{
	public ResetCuckooClockCmd(List<CellModel> clockCells)
    {
		Grid grid = LevelController.Current.currGridView;
		
		for (int i = 0; i < clockCells.Count; ++i)
		{
			// Every cell given must hold an element.
			ElementModel model = clockCells[i].element;
			model.hp = GameConfig.GetMaxHP(ElementType.CuckooClock, 0);
			Element view = grid.GetElement(model);
			view.OnHPChange();
		}
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        Done();
    }

    protected override void Done()
    {
        base.Done();
    }
}
