using UnityEngine;

/// <summary>
/// Move info.
/// </summary>
public class MoveInfo
{
    /// <summary>
    /// current speed, in cell/m second.
    /// </summary>
    public float velocity;

    /// <summary>
    /// The length in cell left to move.
    /// </summary>
    public float lengthLeft;

    /// <summary>
    /// The normaized direction(x, y) to move after the target position reached.
    /// </summary>
    public Vector2 moveEndDirection;

    /// <summary>
    /// Cell the move is heading for; null when there is no current target.
    /// </summary>
    public CellModel destCell;

    /// <summary>
    /// Initializes a new instance of the <see cref="MoveInfo"/> class.
    /// </summary>
    public MoveInfo()
    {
        Reset();
    }

    public void Reset()
    {
        velocity = 0;
        lengthLeft = 0;
        moveEndDirection = Vector2.zero;
        destCell = null;
    }

    public bool HasInitialVelocity()
    {
        // Returns true when velocity is 0, so the element has not started moving yet.
        return velocity == 0;
    }

    /// <summary>
    /// Lowers this velocity to match the other move when it is faster, so this one does not
    /// overtake it.
    /// </summary>
    public void CheckThenSyncVelocity(MoveInfo info)
    {
        if (velocity > info.velocity)
        {
            velocity = info.velocity;
        }
    }

    /// <summary>
    /// Copies every field from info; destCell is shared, not copied.
    /// </summary>
    public void Clone(MoveInfo info)
    {
        velocity = info.velocity;
        lengthLeft = info.lengthLeft;
        this.moveEndDirection = info.moveEndDirection;
        this.destCell = info.destCell;
    }

    public override string ToString()
    {
        string destPosStr = destCell != null ? destCell.pos.ToString() : string.Empty;
        return string.Format("[MoveInfo]v:" + velocity + " destCell:" + destPosStr + " lengthLeft:" + lengthLeft + " moveEndDir:" + moveEndDirection);
    }
}
