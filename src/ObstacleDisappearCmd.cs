/*
 * Plays the disappear animation of an obstacle's view, if one exists, and finishes on the first
 * Update.
 */
using UnityEngine;

public class ObstacleDisappearCmd : BaseCommand
{
	Obstacle _view;
	
	public ObstacleDisappearCmd(ObstacleModel obstacle)
	{
		_view = LevelController.Current.currGridView.GetObstacle(obstacle);
	}
	
	public override void Start ()
	{
		base.Start ();
		if (_view != null)
		{
			_view.ShowDisappearAnim();
		}
	}
	
	public override void Update (float deltaTime)
	{
		base.Update (deltaTime);
		Done();
	}
	
	protected override void Done ()
	{
		base.Done ();
	}
	
	public override string ToString ()
	{
		return "ObstacleDisappearCmd";
	}
}
