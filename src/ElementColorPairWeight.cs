/// <summary>
/// Decides at random whether a jelly is marked, with chance markedColorWeight out of the combined
/// normal-plus-marked weight.
/// </summary>
public class ElementColorPairWeight
{
	public int markedColorWeight;
	public int normalAndMarkedColorWeight; //同时具有markedColorWeight和 普通果冻的Weight之和
    public bool RandomMarked()
    {
        if (markedColorWeight == 0)
        {
            return false;
        }
        return UnityEngine.Random.Range(0, normalAndMarkedColorWeight) < markedColorWeight;
    }
}
