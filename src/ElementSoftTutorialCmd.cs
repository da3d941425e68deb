using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows a list of tips and holds the engine unstable until the last tip closes. Done is added to
/// the last tip's close callback, so closing that tip ends the command. An empty or null list ends
/// the command at once.
/// </summary>
public class ElementSoftTutorialCmd : BaseCommand
{
	private List<UsePropTipParam> _param;

	public ElementSoftTutorialCmd(List<UsePropTipParam> tipsParams)
	{
		_param = tipsParams;
	}

	public override void Start()
	{
		base.Start();
		if (_param == null || _param.Count == 0)
		{
			Done();
			return;
		}
		if (_param[_param.Count - 1].closeCallBack == null)
		{
			// Done is chained onto any existing callback, so a callback already set still runs.
			_param[_param.Count - 1].closeCallBack = Done;
		}
		else
		{
			_param[_param.Count - 1].closeCallBack += Done;
		}
		PopupPanelManager.Current.ShowUseNewPropTipsBox(_param);
		Engine.Instance.isStable = false;
	}

	protected override void Done()
	{
		base.Done();
		Engine.Instance.isStable = true;
	}
}
