/*
 * Schedules and ticks game commands and per-cell timers once per Update. Commands go into a move
 * list, a general list or a whole-time list. Each command starts at once, waits a delay, or starts
 * later in the next Update. Element-square commands that reach their first bomb are parked until
 * StartSecondBombCmds moves them back. Cells can carry a receive delay, which lets the engine
 * allow receiving when it expires, or a drop delay, which holds one drop lock until it expires.
 */
using System.Collections.Generic;

public class Commander {
    private List<CellModel> _delayRecvCells;
    private Dictionary<CellModel, float> _delayRecvTimes;
    private List<CellModel> _delayDropCells;
    private Dictionary<CellModel, float> _delayDropTimes;
    private Dictionary<BaseCommand, float> _waitingTimes;
    private List<BaseCommand> _moveElemCmds;
	private List<BaseCommand> _otherCmds;
	private List<BaseCommand> _secondBombCmds;
	private List<BaseCommand> _delayStartCmds;
	private List<BaseCommand> _wholeTimeCmds = new List<BaseCommand>();

	private bool _isUpdating;

	public Commander() {
		_delayRecvCells = new List<CellModel>();
		_delayRecvTimes = new Dictionary<CellModel, float>();

		_delayDropCells = new List<CellModel>();
		_delayDropTimes = new Dictionary<CellModel, float>();


		_waitingTimes = new Dictionary<BaseCommand, float>();
		_moveElemCmds = new List<BaseCommand>();
		_otherCmds = new List<BaseCommand>();
		_secondBombCmds = new List<BaseCommand>();
		_delayStartCmds = new List<BaseCommand>();
	}

	public bool isUpdating {
		get { return _isUpdating; }
	}

	/// <summary>
	/// Whole-time, parked second-bomb and delay-start commands are not counted here.
	/// </summary>
	public bool isEmpty {
		get {
			return _moveElemCmds.Count == 0 && _otherCmds.Count == 0 && _delayRecvCells.Count == 0 && _delayDropCells.Count == 0;
		}
	}

	public void ForceClear()
    {
        _delayRecvCells.Clear();
        _delayRecvTimes.Clear();
        _delayDropCells.Clear();
        _delayDropTimes.Clear();
        _waitingTimes.Clear();
        _moveElemCmds.Clear();
        _otherCmds.Clear();
        _secondBombCmds.Clear();
        _delayStartCmds.Clear();
        _wholeTimeCmds.Clear();
    }

	public List<T> GetNormalCommands<T>() where T : BaseCommand
    {
        List<T> list = new List<T>();

        foreach (BaseCommand c in _otherCmds)
        {
            if (c is T && !c.isDone) { list.Add(c as T); }
        }
        return list;
    }

    /// <summary>
    /// Whole-time commands are ticked in their own list and do not affect isEmpty;
    /// HasWholeTimeCmdRunning reports them instead.
    /// </summary>
    public void AddWholeTimeCmd(BaseCommand cmd, float delay = 0f, bool delayStart = false)
    {
        if(cmd == null) { return; }
        _wholeTimeCmds.Add(cmd);
        if(delay > 0)
        {
            // Dictionary.Add throws if the same command is already waiting.
            _waitingTimes.Add(cmd, delay);
        }
        else if(delayStart)
        {
            _delayStartCmds.Add(cmd);
        }
        else
        {
            cmd.Start();
        }
    }

	public bool HasWholeTimeCmdRunning() {
		return _wholeTimeCmds.Count > 0;
	}

	public void AddCommand(BaseCommand cmd, float delay = 0f, bool delayStart = false) {
		if (cmd is MoveElementCmd) {
			_moveElemCmds.Add(cmd);
		} else {
			_otherCmds.Add(cmd);
		}

		// delay takes precedence over delayStart. A delayed command is listed now, but its Start
		// waits until the countdown in UpdateCmds reaches zero.
		if (delay > 0) {
			_waitingTimes.Add (cmd, delay);
		} else if (delayStart) {
			_delayStartCmds.Add (cmd);
		} else {
			cmd.Start ();
		}
	}

	public bool StartSecondBombCmds()
    {
        bool result = false;
        if (_secondBombCmds.Count > 0)
        {
            // i advances only when a command stays parked, because RemoveAt shifts the next item
            // into slot i.
            for (int i = 0; i < _secondBombCmds.Count;)
            {
                ElimSquareCmd cmd = (ElimSquareCmd)_secondBombCmds[i];
                if (cmd.StartSecondBomb())
                {
                    _otherCmds.Add(cmd);
                    _secondBombCmds.RemoveAt(i);
                    result = true;
                }
                else
                {
                    i++;
                }
            }
            return result;
        }
        return false;
    }

    public void SetCellRecvDelayTime(CellModel cell, float delayTime)
    {
        // The longer delay is kept: with 0.3 left, a new 0.5 gives 0.5, while a new 0.2 leaves
        // 0.3.
        if(_delayRecvTimes.ContainsKey(cell))
        {
            if(_delayRecvTimes[cell] < delayTime)
            {
                _delayRecvTimes[cell] = delayTime;
            }
        }
        else
        {
            _delayRecvCells.Add(cell);
            _delayRecvTimes.Add(cell, delayTime);
        }
    }

	public void SetCellDropDelayTime(CellModel cell, float delayTime) {
		if (cell == null) {
			return;
		}

		if (_delayDropTimes.ContainsKey (cell)) {
			if (_delayDropTimes [cell] < delayTime) {
				_delayDropTimes [cell] = delayTime;
			}
		} else {
			_delayDropCells.Add (cell);
			_delayDropTimes.Add (cell, delayTime);
			// The lock is taken only when the cell is first tracked and is released once in
			// UpdateDelayDropsTimes, so repeated calls don't stack locks.
			cell.AddOneDropLocker ();
		}
	}

	public void Update(float deltaTime) {
		_isUpdating = true;

		// Each frame runs in this order: move commands, other commands, deferred starts,
		// whole-time commands, then cell timers.
		if (_moveElemCmds.Count > 0) {
			UpdateCmds (_moveElemCmds, deltaTime);
		}

		if (_otherCmds.Count > 0) {
			UpdateCmds (_otherCmds, deltaTime);
		}

		if (_delayStartCmds.Count > 0) {
			for (int i = 0, max = _delayStartCmds.Count; i < max; i++) {
				_delayStartCmds [i].Start ();
			}
			_delayStartCmds.Clear ();
		}

		if(_wholeTimeCmds.Count > 0)
		{
			UpdateCmds(_wholeTimeCmds, deltaTime);
		}

       UpdateDelayRecvTimes(deltaTime);
       UpdateDelayDropsTimes(deltaTime);

	   _isUpdating = false;
	}

	void UpdateCmds(List<BaseCommand> cmds, float deltaTime) {
		List<int> doneIndexes = new List<int>();

		// max is read once, so commands appended during this pass are first ticked next frame, and
		// the recorded indexes stay valid.
		for (int i = 0, max = cmds.Count; i < max; i++) {
			BaseCommand cmd = cmds [i];

			// pending to execut
			if (_waitingTimes.ContainsKey (cmd)) {
				float waitingTime = _waitingTimes [cmd] - deltaTime;
				if (waitingTime <= 0) {
					_waitingTimes.Remove (cmd);

					// A command that just finished waiting is started but not updated until the
					// next frame.
					cmd.Start ();
				} else {
					_waitingTimes [cmd] = waitingTime;
				}
				continue;
			}

			cmd.Update (deltaTime);
			if (cmd.isDone) {
				doneIndexes.Add (i);
			} else if(cmd is ElimSquareCmd){
				ElimSquareCmd esCmd = cmd as ElimSquareCmd;
				// An element-square command still running with one bomb and no second bomb started
				// leaves this list for _secondBombCmds.
				if(!esCmd.isSecondBombStart && esCmd.bombCount == 1){
					doneIndexes.Add (i);
					_secondBombCmds.Add (esCmd);
				}
			}

		}

		// Removal runs from the highest index down so the earlier indexes don't shift.
		for (int i = doneIndexes.Count - 1; i >= 0; i--) {
			cmds.RemoveAt (doneIndexes [i]);
		}
	}

    void UpdateDelayRecvTimes(float deltaTime)
    {
        // The loop runs backward so RemoveAt doesn't skip entries. A time of exactly 0 releases
        // the cell.
        for(int i = _delayRecvCells.Count - 1; i >= 0; i--)
        {
            CellModel cell = _delayRecvCells[i];
            float time = _delayRecvTimes[cell] - deltaTime;
            if(time > 0)
            {
                _delayRecvTimes[cell] = time;
            }
            else
            {
                _delayRecvCells.RemoveAt(i);
                _delayRecvTimes.Remove(cell);
                Engine.Instance.SetCellAllowReceive(cell);
            }
        }
    }

	void UpdateDelayDropsTimes(float deltaTime) {
		for (int i = _delayDropCells.Count - 1; i >= 0; i--) {
			CellModel cell = _delayDropCells [i];
			float time = _delayDropTimes [cell] - deltaTime;
			if (time > 0) {
				_delayDropTimes [cell] = time;
			} else {
				_delayDropCells.RemoveAt (i);
				_delayDropTimes.Remove (cell);
				cell.RemoveOneDropLocker ();
			}
		}
	}

	public bool IsContainDelayRecvs(CellModel cell) {
		return _delayRecvCells.Contains (cell);
	}

	public bool IsContainDelayDrops(CellModel cell) {
		return _delayDropCells.Contains (cell);
	}

}
