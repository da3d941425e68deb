using System.Collections.Generic;

/// <summary>
/// The queue of order actions: the notices and boxes that the map shows one at a time when nothing
/// else is on screen. ExecuteActions tries them in IOrderActionType order (lowest first, then in the
/// order registered) and stops at the first that shows something (Execute returns true); an action
/// stays queued until it unregisters itself or the scene is left (ClearActions).
/// </summary>
public static class OrderActionManager
{
	private static readonly List<IOrderAction> _actions = new List<IOrderAction>();

	public static void RegisterAction(IOrderAction action)
	{
		if (action == null || _actions.Contains(action))
		{
			return;
		}
		int type = (int)action.CurrOrderActionType();
		int index = _actions.Count;
		while (index > 0 && (int)_actions[index - 1].CurrOrderActionType() > type)
		{
			index--;
		}
		_actions.Insert(index, action);
	}

	public static void UnRegisterAction(IOrderAction action)
	{
		_actions.Remove(action);
	}

	/// <summary>The first registered action of type, or null.</summary>
	public static IOrderAction GetRegisterAction(IOrderActionType type)
	{
		foreach (IOrderAction action in _actions)
		{
			if (action.CurrOrderActionType() == type)
			{
				return action;
			}
		}
		return null;
	}

	public static void ExecuteActions()
	{
		// Actions unregister themselves while they run, so the round goes over a copy.
		foreach (IOrderAction action in _actions.ToArray())
		{
			if (_actions.Contains(action) && action.Execute())
			{
				return;
			}
		}
	}

	public static void ClearActions()
	{
		_actions.Clear();
	}
}
