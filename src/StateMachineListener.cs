using UnityEngine;

/// <summary>
/// Listens to animator callbacks for state machine events. 
/// </summary>
public class StateMachineListener : StateMachineBehaviour {
	/// <summary>
	/// This method gets called by Unity, at the beginning of the animator state transition.
    /// For it to be called, the animator controller reference has to be set first. 
	/// </summary>
	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}

	/// <summary>
	/// This method gets called by Unity, at the end of the animator state transition.
	/// For it to be called, the animator controller reference has to be set first. 
	/// </summary>
	public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
	}

	/// <summary>
	/// Left empty; Unity calls it every frame while the state is active.
	/// </summary>
	public override void OnStateUpdate (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		
	}

	/// <summary>
	/// Left empty; Unity calls it after root motion is evaluated for this state.
	/// </summary>
	public override void OnStateMove (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		
	}

	/// <summary>
	/// Left empty; Unity calls it after the animator's inverse kinematics pass for this state.
	/// </summary>
	public override void OnStateIK (Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		
	}
}
