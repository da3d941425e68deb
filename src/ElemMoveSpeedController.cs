/// <summary>
/// Holds the element movement start velocity, maximum velocity and acceleration, taken from the
/// GameConfig constants and multiplied by one shared scale factor; Reset restores scale 1.
/// </summary>
public class ElemMoveSpeedController
{
	private float _startVelocity;
	private float _maxVelocity;
	private float _acceleration;
	
	public ElemMoveSpeedController()
	{
		Reset();
	}
	
	public float InitialVelocity
	{
		get { return _startVelocity; }
	}
	
	public float MaxVelocity
	{
		get { return _maxVelocity; }
	}
	
	public float Acceleration
	{
		get { return _acceleration; }
	}
	
	public void Reset()
	{
		UpdateSpeed(1);
	}
	
	public void UpdateSpeed(float scale)
	{
		_startVelocity = GameConfig.MOVE_SPEED * scale;
		_maxVelocity = GameConfig.MOVE_SPEED_MAX * scale;
		_acceleration = GameConfig.MOVE_ACCELERATION * scale;
	}
}
