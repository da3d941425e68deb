/*
 * Holds a conveyor model and a form value that ChangeForm flips between 0 and 1.
 */
using UnityEngine;

public class ConveyorView : MonoBehaviour
{
    public int form;

    public Conveyor model;

    const int WIND_FLOW = 0;
    const int WATER_FLOW = 1;

    public void ChangeForm()
    {
        form = 1 - form;
    }
}
