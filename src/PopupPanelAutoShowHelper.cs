/*
 * Queues popup requests and shows one per UpdateAutoShowPanel call, oldest first, while Active is
 * true. ShowPopupByRequest picks the PopupPanelManager or MailManager call to make from the panel
 * type. The constructor also creates and registers an evaluation box checker.
 */
using System.Collections.Generic;
using UnityEngine;

public class PopupPanelAutoShowHelper
{
	private bool _active;
    private List<AutoShowRequest> _autoShowRequests;
    private EvaluationBoxAutoShowChecker _evalueBoxChecker;
    public PopupPanelAutoShowHelper()
    {
        _autoShowRequests = new List<AutoShowRequest>();
        _active = true;
        _evalueBoxChecker = new EvaluationBoxAutoShowChecker();
        _evalueBoxChecker.Register();
    }
    public bool Active
    {
        get { return _active; }
        set { _active = value; }
    }

    public void AddAutoShowRequest(AutoShowRequest request, bool checkSingleType = true)
    {
        // By default a request is dropped if any queued request has the same panelType, so the
        // first one queued is kept; passing false allows duplicates.
        if (checkSingleType)
        {
            for (int i = 0; i < _autoShowRequests.Count; i++)
            {
                if (_autoShowRequests[i].panelType == request.panelType)
                {
                    return;
                }
            }
        }
        _autoShowRequests.Add(request);
    }

    public void ClearAll()
    {
        _autoShowRequests.Clear();
    }

    public bool UpdateAutoShowPanel()
    {
        // While inactive, requests stay queued and false is returned, so they show once Active is
        // set back to true.
        if(_active && _autoShowRequests.Count > 0)
        {
            AutoShowRequest request = _autoShowRequests[0];
            ShowPopupByRequest(request);
            // The head is removed even when its branch shows nothing, as with a Christmas box in
            // Ready or Over state.
            _autoShowRequests.RemoveAt(0);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Panel types with no branch here are dequeued without showing anything.
    /// </summary>
    private void ShowPopupByRequest(AutoShowRequest request)
    {
        PopupPanelManager ppm = PopupPanelManager.Current;
        if (request.panelType == PopupPanelType.TaskUpdateUI)
        {
            ppm.ShowTaskUpdateUI();
        }
        else if (request.panelType == PopupPanelType.Evaluation)
        {
            ppm.ShowEvaluationBox();
        }
        else if (request.panelType == PopupPanelType.MailPaper)
        {
            MailManager mm = MailManager.current;
            // data1 must hold the mail key; it is converted with ToString, so a null data1 throws.
            MailData mail = mm.GetMailData(request.data1.ToString());
            MailManager.current.ShowMailLetterPaper(mail, true);
        }
        else if (request.panelType == PopupPanelType.CoinSaleGiftBox)
        {
            // A data1 that is not a DiamondPayItem arrives as null; data2 must be non-null for
            // ToString.
            PopupPanelManager.Current.ShowSaleGiftBoxUI(request.data1 as DiamondPayItem, request.data2.ToString());
        }
        else if (request.panelType == PopupPanelType.ChristmasEventBox)
        {
            var game = QuabeRex.Singleton<GameManager>.Instance;
            if (game.User.christmasModel.state != ChristmasModel.State.Ready && game.User.christmasModel.state != ChristmasModel.State.Over)
            {
                ppm.ShowChristmasEventBox(TrackChristmasPanelShowSource.AutoShow);
            }
        }
        else if (request.panelType == PopupPanelType.CoinSaleFeatureGiftBoxPop)
		{
			PopupPanelManager.Current.ShowSaleFeatureGiftBoxUI(request.data1 as DiamondPayItem, request.data2.ToString());
		}
    }
}
