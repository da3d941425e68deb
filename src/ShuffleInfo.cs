using System.Collections.Generic;

/// <summary>
/// One cell's state while the board is shuffled: the match keys (colours) it may still take and the element it got.
/// </summary>
public class ShuffleInfo
{
    public List<string> availyableKey = new List<string>();
    public ElementModel newElement;
}
