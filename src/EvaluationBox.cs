/*
 * Shows the rate-us popup with a posed character and tracks "0" when shown, "1" for Not Now and
 * "2" for Rate Us; the back key counts as Not Now. RateToShop is static: it tracks the evaluation,
 * opens the store and increments the user's rate count.
 */
using UnityEngine;
using QuabeRex;

public class EvaluationBox : PopupPanel
{
    public CharacterUISpine cat;
	
	#region PopupPanel
	protected override void OnShowEffectStart()
	{
		base.OnShowEffectStart();
        cat.UpdateView("C4_UI_Rating_OneStar", "still", false);

        Tracker.Instance.TrackRateUsPanel("0");
    }
	#endregion

    public override bool CanEscape()
    {
        if (!base.CanEscape())
            return false;

        OnNotNowClicked();

        return true;
    }

    #region ButtonEvent
    public void OnRateUsClicked()
	{
		RateToShop();
		PopupPanelManager.Current.HideEvaluationBox(this);
        Tracker.Instance.TrackRateUsPanel("2");
    }
	
	public void OnNotNowClicked()
	{
		PopupPanelManager.Current.HideEvaluationBox(this);
        Tracker.Instance.TrackRateUsPanel("1");
    }
	#endregion

	#region RateToShop
	public static void RateToShop()
	{
        Tracker.Instance.TrackEvaluation(1);
        
		GameManager.Instance.GotoStore();
		++GameManager.Instance.User.RateStatus.Times;
	}
	#endregion
}
