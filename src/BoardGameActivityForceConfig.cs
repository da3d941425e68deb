/*
 * One roll-policy step, pairing an int from the policy's "res" list with the string at the same
 * position in its "random" list.
 */
using UnityEngine;

public class BoardGameActivityForceConfig
{  
	public BoardGameActivityForceConfig(int num, string id)
    {
        RollNum = num;
        RandomId = id;
    }

    public int RollNum { get; private set; }

    public string RandomId { get; private set; }

    public override string ToString()
    {
        return "RollNum = " + RollNum + ", RandomId = " + RandomId;
    }
}
