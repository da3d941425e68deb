/*
 * Rations repeated jelly drops in rounds counted by successful switches, which it listens for from
 * construction until OnDestroy. After a random countdown a round turns active. Each bound
 * condition may then register a jelly and get it back on alternate calls, until any condition's
 * count passes maxLimit or the next successful switch ends the round. Reset zeroes the counts and
 * draws the next countdown.
 */
using System;
using System.Collections.Generic;
using LitJson;
using QuabeRex;
using UnityEngine;
using QuabeRex.Utils;
using System.Linq;

public class MultiDropMode
{
	private int _initCount;
	private int minInterval;
	private int maxInterval;
	private int maxLimit;
    private const int MAX_CONTINUOUS_DROP = 2;

    private Dictionary<IGenerateCondition, int> spawnCounters;
	private Dictionary<IGenerateCondition, ElementPrototype> registeredElements;
	private bool _activeThisRound;
	private int _count;

	public MultiDropMode(List<int> initCounts, int minInterval, int maxInterval, int maxLimit)
	{
		_initCount = 0;
		if (initCounts.Count > 0)
		{
			// The initial countdown is drawn from the list; an empty list gives 0, which makes the
			// first round active at once.
			_initCount = initCounts[(UnityEngine.Random.Range(0, initCounts.Count))];
		}
		_count = _initCount;
		this.minInterval = minInterval;
		this.maxInterval = maxInterval;
		this.maxLimit = maxLimit;

        _activeThisRound = false;
		spawnCounters = new Dictionary<IGenerateCondition, int>();
		registeredElements = new Dictionary<IGenerateCondition, ElementPrototype>();
		ModelBinder.BindProp(ModelPropKey.SuccessfulSwitch.ToString(), OnSuccessfulSwitch);

		if (_count <= 0)
		{
			_activeThisRound = true;
			Reset();
		}
	}

	public void BindGenerateCondition(IGenerateCondition igc)
	{
		spawnCounters.Add(igc, 0);
		registeredElements.Add(igc, null);
	}

	public ElementPrototype TryGetElementPrototype(IGenerateCondition igc)
	{
		if (!_activeThisRound)
		{
			return null;
		}

		// An even count means nothing was registered since the last hand-out. For example, after
		// one register the count is 1, so this call returns the jelly and makes the count 2.
		if (spawnCounters[igc] % MAX_CONTINUOUS_DROP == 0)
		{
			return null;
		}

        CountSpawn(igc);
        return registeredElements[igc];
	}

	public void RegisterElementPrototype(IGenerateCondition igc, ElementPrototype ep)
	{
		if (!_activeThisRound || ep.Type != ElementType.Jelly)
		{
			return;
		}
        CountSpawn(igc);
        registeredElements[igc] = ep;
    }

    private void CountSpawn(IGenerateCondition igc)
    {
        //记录已经注册未刷出的
        spawnCounters[igc]++;
        // Only the round-wide flag is cleared; the counts stay until the next Reset.
        if (spawnCounters[igc] > maxLimit)
        {
            _activeThisRound = false;
        }
    }

	private void OnSuccessfulSwitch(object obj)
	{
		_activeThisRound = false;
		if (--_count > 0)
		{
			return;
		}
		_activeThisRound = true;
		Reset();
	}

	private void Reset()
	{
		//clear counters
		List < IGenerateCondition > igcs = new List<IGenerateCondition>(spawnCounters.Keys);
		for (int i = 0; i < igcs.Count; ++i)
		{
			IGenerateCondition igc = igcs[i];
			spawnCounters[igc] = 0;
			registeredElements[igc] = null;
		}
		// Inclusive at both ends: min 2 and max 4 give a countdown of 2, 3 or 4 switches.
		_count = UnityEngine.Random.Range(minInterval, maxInterval + 1);
    }

	public void OnDestroy()
	{
		ModelBinder.UnbindProp(ModelPropKey.SuccessfulSwitch.ToString(), OnSuccessfulSwitch);
	}

	public string GetDebugInfo()
	{
		return "initCount:"+ _initCount + " minInterval:" + minInterval + " maxInterval:"+maxInterval + " maxDropPerRound:"+maxLimit + " countDown:"+_count;
	}
}
