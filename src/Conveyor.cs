/*
 * Holds one conveyor piece's exit and entry directions, its teleport entrance and exit IDs, its
 * grid position and a lowered flag, and derives from these whether it turns, in which direction,
 * and which view resource it uses.
 */
using UnityEngine;

public class Conveyor
{
    public int id = -1;
    GridPosition _pos;
    public Vector2 outDirection;
    public Vector2 inDirection;
    public int teleInId;// == -1 不是传送带 0:不是传送入口， >0 是传送带入口
    public int teleOutId;// == -1 不是传送带 0:不是传送出口， >0 是传送带出口

    bool _lowered = false;

    public Conveyor(Vector2 outDirect, Vector2 inDirect, int teleportInId = 0, int teleportOutId = 0)
    {
        outDirection = outDirect;
        inDirection = inDirect;
        teleInId = teleportInId;
        teleOutId = teleportOutId;
    }

    public Conveyor(ConveyorConfig config)
    {
        outDirection = config.outDirection;
        inDirection = config.inDirection;
        teleInId = config.teleInId;
        teleOutId = config.teleOutId;
    }

    public GridPosition pos
    {
        get{return _pos;}
    }

    public void SetPosition(int row, int col)
    {
        _pos = new GridPosition(row, col);
    }

    public bool isTeleOut
    {
        get { return teleOutId > 0; }
    }

    public bool isTeleIn
    {
        get { return teleInId > 0; }
    }

    public bool HasTele
    {
        get
        {
            return (teleInId > 0) || (teleOutId > 0);
        }
    }

    public bool isLowered
    {
        get { return _lowered; }
        set { _lowered = value; }
    }

    public static string GetConveyorViewResource(bool isConveyorTurn)
    {
        return (isConveyorTurn) ? "ConveyorTurn" : "ConveyorForward";
    }

    public bool isTurn
    {
        get
        {
            // Any two differing directions count as a turn.
            return outDirection != inDirection;
        }
    }

    public bool isClockWise
    {
        get
        {
            // Sign of the 2D cross product of out and in. Example: out (1,0), in (0,1) gives 1·1 −
            // 0·0 = 1, so true; swapping them gives −1 and false; straight pieces give 0 and
            // false.
            return outDirection.x * inDirection.y - outDirection.y * inDirection.x > 0;
        }
    }

    public override string ToString()
    {
        // Format indexes are out of order so the in-direction prints before the teleport entrance
        // ID.
        return string.Format("[Conveyor: outd:{0} ind:{2} teleId:{1}]", outDirection, teleInId, inDirection);
    }
}
