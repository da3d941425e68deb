/*
 * Keeps the spring tree button on the map in step with the tree controller. Outside the Hide
 * state, the button removes itself once the controller is gone or says the entry should not show.
 * A click opens the tree info panel only while the button is in its Stay state, the controller is
 * open and its resources are ready.
 */
using UnityEngine;
using UnityEngine.UI;
using Tracking;
public class SpringTreeEntry : MapButtonEntry
{
    protected override void Update()
    {
        base.Update();
        if (state == State.Hide)
        {
            return;
        }
        if (SpringTreeController.instance == null || !SpringTreeController.instance.showEntry)
        {
            DestroyEntry();
        }
        
    }

    public override void OnClick()
    {
        if (state == State.Stay && SpringTreeController.instance.isOpen && SpringTreeController.instance.IsResReady)
        {
            SpringTreeInfoUI.OpenView(TrackingConst.SpringSale_TreeInfo_Source_Entry);
        }
    }
}
