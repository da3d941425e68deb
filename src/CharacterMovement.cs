/*
 * Moves a character with a NavMeshAgent while the Animator's root motion supplies the speed.
 * MoveTo sets the agent destination and starts the Walk animation. Update ends the walk on arrival
 * and snaps to the destination's rotation. OnAnimatorMove turns the body toward the agent's
 * desired velocity and feeds the animation's displacement back to the agent as its velocity.
 */
using UnityEngine;
using UnityEngine.AI;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(NavMeshAgent))]
public class CharacterMovement : MonoBehaviour
{
    public Animator Animator { get { return _anim; } }
    public NavMeshAgent NavMeshAgent { get { return _agent; } }

    private Animator _anim;
    private NavMeshAgent _agent;
    private Transform _desitination;

    public void MoveTo(Transform transform)
    {
        _desitination = transform;
        _agent.destination = (transform.position);
        _anim.SetBool("Walk", true);
    }

    public bool IsDone()
    {
        // Counts as arrived when no path is being computed and the remaining distance is within
        // stoppingDistance.
        return !_agent.pathPending && _agent.remainingDistance <= _agent.stoppingDistance;
    }

    void Start()
    {
        _anim = GetComponent<Animator>();
        _agent = GetComponent<NavMeshAgent>();
        // Agent rotation is switched off; Update and OnAnimatorMove set the rotation instead.
        _agent.updateRotation = false;
    }

    void Update()
    {
        if (_desitination == null)
            return;

        if (IsDone())
        {
            transform.rotation = _desitination.rotation;
            _desitination = null;
            _anim.SetBool("Walk", false);
        }
        else
        {
            // When the desired direction is more than 70 degrees off, the character snaps to face
            // it instead of turning gradually.
            var angle = GetAngleToDesiredForward();
            var major = 70;

            if (Mathf.Abs(angle) > major || angle < -major)
            {
                transform.rotation = Quaternion.LookRotation(_agent.desiredVelocity);                
            }
        }
    }

    void OnAnimatorMove()
    {
        var curt = _anim.GetCurrentAnimatorStateInfo(0);
        var next = _anim.GetNextAnimatorStateInfo(0);

        bool isRotating = false;
        // Rotation is steered in the Walk state, and in a transition into Walk unless that
        // transition comes from Idle; otherwise root motion's rotation is used.
        if (curt.IsName("Walk"))
            isRotating = true;
        else if (next.IsName("Walk"))
            isRotating = !curt.IsName("Idle");

        // If rotating, clamp the angular speed and turn towards the desired forward
        if (isRotating)
        {
            var angle = GetAngleToDesiredForward();
            // Limits turning to 180 degrees per second. At 60 fps, a 10 degree offset would need
            // 600 degrees per second, which is clamped to 180, so 3 degrees are turned this frame.
            var angularSpeed = angle / Time.deltaTime;
            var major = 180;

            angularSpeed = Mathf.Clamp(angularSpeed, -major, major);
            angle = angularSpeed * Time.deltaTime;

            transform.rotation *= Quaternion.Euler(0, angle, 0);
        }
        else
        {
            transform.rotation = _anim.rootRotation;
        }

        // The frame's root-motion displacement becomes the agent velocity, so the animation sets
        // the walking speed.
        _agent.velocity = _anim.deltaPosition / Time.deltaTime;
    }

    // Returns the angle directionally from the forward of the character to the desired forward
    float GetAngleToDesiredForward()
    {
        var diff = Quaternion.Inverse(transform.rotation) * _agent.desiredVelocity;
        // Signed yaw in degrees, positive to the right: a desired velocity along local +x gives
        // 90, and one straight behind gives 180.
        return Mathf.Atan2(diff.x, diff.z) * 180 / Mathf.PI;
    }
}
