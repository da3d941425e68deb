/*
 * Plays the train station's Spine clips through a small state machine: idle, a looping roll-in
 * clip and a one-shot clip per arriving carriage.
 */
using UnityEngine;

public class ElementTrainStation : Element {
	
    public const float Z_OFFSET = -0.06f;

	enum State { Still, RollBegin, OneCarriageIn}
	private State _state;

    protected override void InitView()
    {
        base.InitView();
        _zOffset = Z_OFFSET;
    }

	private void SetState(State s)
	{
        _state = s;

        switch (_state)
        {
            case State.RollBegin:
			ShowAnim("in_1", true);
                break;

            case State.OneCarriageIn:
			ShowAnim("in_2", false);
                break;

            case State.Still:
			ShowAnim("still", true);
                break;
        }
	}

	/// <summary>
	/// Acts only from Still, the enum's default, so later calls keep the current clip.
	/// </summary>
	public void TrainRollBegin()
	{
		if(_state == State.Still)
		{
			SetState(State.RollBegin);
		}
	}

	public void OneCarriageIn()
	{
		SetState(State.OneCarriageIn);
	}
}
