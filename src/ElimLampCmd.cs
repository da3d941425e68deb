/*
 * Handles a hit on a lamp element. The view is refreshed if hp changed, and a dead lamp puts a
 * receive delay on its cells and finishes at once. A surviving lamp becomes invincible, which
 * AllLampOpen treats as open. When every lamp on the grid is open, each lamp is told to die after
 * a delay that grows with its distance from this one, and Update waits before finishing.
 */
using System;
using UnityEngine;


public class ElimLampCmd : BaseCommand {

	protected ElementModel _element;
	protected Element _view;

	CellModel[] lampCells;
	float _delay;

	public ElimLampCmd(ElementModel element)
	{
		_element = element;
		_view = LevelController.Current.currGridView.GetElement(_element);
	}
	
	public override void Start ()
	{
		base.Start();
		
		if(_view != null && _element.lastHp != _element.hp)
		{
			_view.OnHPChange();
		}

		if(_element.isDead)
		{
			Engine.Instance.SetCellRecvDelayTime(_element.range, GameConfig.ELIMINATE_TIME);
			Done();
		}
		else
		{
			_element.isInvincible = true;

			if(AllLampOpen())
			{
				CollectAllLamps();
			}
			else
			{
				Done();
			}
			
		}
		
	}
	public override void Update(float deltaTime)
	{
		base.Update(deltaTime);
		_delay -= deltaTime;
		if(_delay < 0)
		{
			Done();
		}
		
	}
	
	bool AllLampOpen()
	{
		lampCells = Engine.Instance.GetActiveCells(LevelController.Current.level.currentGrid, ElementType.Lamp, ElementColor.None, false, System.Int32.MaxValue, false);
		
		for (int i = 0; i < lampCells.Length; i++)
		{
			if (!lampCells[i].element.isInvincible)
			{
				return false;
			}
		}
		return true;
	}

	void CollectAllLamps()
	{
		SoundManager.Instance.PlayLampSound(SoundManager.LampSoundType.ClearAndCollect,0.6f);
		CellModel each;
		
		for (int i = 0; i < lampCells.Length; i++)
		{
			each = lampCells[i];
			if (each.element != null && each.element.type == ElementType.Lamp)
			{
				// Chebyshev distance times 0.05 s: a lamp 2 rows and 4 columns away gets 0.2 s,
				// then 0.8 s once 0.6 s is added.
				float interval = Mathf.Max( Mathf.Abs((float)each.element.row - _element.row),
				                           Mathf.Abs((float)each.element.col - _element.col)) * 0.05f;
				Element ev = LevelController.Current.currGridView.GetElement(each.element);
				if (ev != null && ev is ElementLamp)
				{
					_delay = interval + 0.6f;
					(ev as ElementLamp).DelayToDie(_delay);
				}
			}
		}
		// The command ends 0.5 s after the delay set for the last lamp processed in the loop.
		_delay += 0.5f;
		
		
	}
	
	protected override void Done ()
	{
		
		base.Done();
	
	}
	
	
}
