using UnityEngine;

public class BookTargetData
{
    //default tragetData status
    public bool beCollected = false;

    public ElementColor color = ElementColor.None;

    //require amount
    public int numRequire = 0;
    //collected amount
    public int numCollected = 0;

    public ElementModel model;
}
