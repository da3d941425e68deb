/*
 * Adds random jumps to a moving 3D animal. Once _randomJumpTime has passed in a Move and more than
 * _jumpTime is left, a jump animation may play. The dolphin then waits _jumpTime before another
 * jump can be weighed. A state change clears the pending jump.
 */
using UnityEngine;
using QuabeRex.Actions;

public class MapAnimalDolphin : MapAnimal3D
{
	[SerializeField] protected string _jumpAnim;
	[SerializeField] protected float _randomJumpTime;
	[SerializeField] protected float _jumpTime;
	[SerializeField] protected float _jumpRate = 0.5f;
	
	private bool _hasJumped;
	
	private float _jumpLastTime;
	
	protected override void OnStateUpdate()
	{
		base.OnStateUpdate();

		if (_currentState != AnimalState.Move)
		{
			return;
		}
		
		if (_hasJumped)
		{
			_jumpLastTime -= Time.deltaTime;
			if (_jumpLastTime <= 0f)
			{
				// Resets the elapsed-time measure, so the next jump also needs _randomJumpTime to
				// pass. Example: 4 s left now means elapsed counts from 4.
				_lastTotalTime = _lastTime;
				_hasJumped = false;
			}
			return;
		}
		
		if (_lastTotalTime - _lastTime >= _randomJumpTime && _lastTime > _jumpTime)
		{
			float rate = MTRandom.GetRandomInt(0, 1);
			if (rate <= _jumpRate)
			{
				PlayAnim(_jumpAnim, false);
			}
			_hasJumped = true;
			_jumpLastTime = _jumpTime;
		}
	}
	
	protected override void OnStateChanged()
	{
		base.OnStateChanged();
		
		_hasJumped = false;
	}
}
