using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;

/// <summary>
/// The Christmas event of the player: the server event it runs for, its state, the event cash earned
/// in levels and spent in the Christmas shop, and the shop items sold out. Each state change is sent
/// as CHRISTMAS_STATE_CHANGED (previous state, new state).
/// </summary>
public class ChristmasModel
{
    public enum State
    {
        None,
        Ready,
        FirstCutScenePlayed,
        TimeOver,
        Over,
    }

    public const string STATE_CHANGED_EVENT = "CHRISTMAS_STATE_CHANGED";

    private State _state = State.None;
    private int _cash;
    private readonly List<int> _soldOut = new List<int>();

    public GameEventData eventData;
    /// <summary>UTC timestamp (seconds) at which the event ends.</summary>
    public long endTime;

    public State state
    {
        get { return _state; }
        set
        {
            if (_state == value)
                return;
            State preState = _state;
            _state = value;
            EventManager.ExecuteEvent<State, State>(STATE_CHANGED_EVENT, preState, value);
        }
    }

    public int Cash
    {
        get { return _cash; }
    }

    public void ReduceCash(int value)
    {
        _cash -= value;
        if (_cash < 0)
            _cash = 0;
    }

    public bool IsSoldOut(int index)
    {
        return _soldOut.Contains(index);
    }

    public void SoldOut(int index)
    {
        if (!_soldOut.Contains(index))
            _soldOut.Add(index);
    }

    /// <summary>The map decorations stay from the first cutscene until the event is over.</summary>
    public bool IsFirstCutScenePlayedAndNotOver()
    {
        return _state == State.FirstCutScenePlayed || _state == State.TimeOver;
    }

    public int GetRemainTimeSecs()
    {
        return (int)(endTime - TimeUtil.GetUTCTimestamp());
    }

    /// <summary>A running event whose end time has passed turns to TimeOver.</summary>
    public void RefreshState()
    {
        if (eventData == null)
            return;
        if ((_state == State.Ready || _state == State.FirstCutScenePlayed) && GetRemainTimeSecs() <= 0)
            state = State.TimeOver;
    }

    /// <summary>Queues the Christmas event box to show by itself while the event runs.</summary>
    public void CheckAutoShowBox()
    {
        if (eventData == null || _state == State.None || _state == State.Ready || _state == State.Over)
            return;
        if (PopupPanelManager.Current != null)
            PopupPanelManager.Current.AutoShowHelper.AddAutoShowRequest(new AutoShowRequest(PopupPanelType.ChristmasEventBox));
    }
}
