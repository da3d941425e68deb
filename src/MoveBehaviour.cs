/*
 * Queued behaviour that walks a character to a transform through CharacterMovement and reports
 * done when the agent arrives.
 */
using UnityEngine;

public class MoveBehaviour : IBehaviour
{
    private Transform _destination;
    private CharacterMovement _movement;

    public MoveBehaviour(Transform desitination, CharacterMovement movement)
    {
        _destination = desitination;
        _movement = movement;
    }

    public void Execute()
    {
        _movement.MoveTo(_destination);
    }

    public void Interrupt()
    {
        // Interrupting retargets the walk to the character's own transform, so it stops where it
        // stands and keeps its current facing.
        _movement.MoveTo(_movement.transform);
    }

    public bool IsDone()
    {
        return _movement.IsDone();
    }
}
