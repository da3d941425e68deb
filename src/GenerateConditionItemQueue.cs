/*
 * Hands out prototypes in fixed list order, repeating the whole list cycleCount times;
 * IsConditionMet stays true until the last full pass has been handed out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


public class GenerateConditionItemQueue : IGenerateCondition
{
	List<ElementPrototype> prototypeQueue;
	int cycles;

	int index;

	WeightedItems _weightedItems;
	ElementPrototypeHelper _epHelper;


	public GenerateConditionItemQueue(ElementPrototypeHelper epHelper, List<ElementPrototype> prototypes, int cycleCount, WeightedItems wItems)
	{
		_epHelper = epHelper;
		prototypeQueue = prototypes;
		cycles = cycleCount;
		index = 0;
		_weightedItems = wItems;
	}
	
	public bool Setup(bool startDone, bool basedOnSwap)
	{
		return true;
	}

	public void OnDestroy()
	{
	}

	public bool IsConditionMet()
	{
		return cycles > 0;
	}

	public int GetPriority()
	{
		return 500;
	}

	public ElementPrototype GenerateElementPrototype(GridPosition pos)
	{
		ElementPrototype prototype = prototypeQueue[index];
		
		// A cycle is counted when the last item is taken. For example, with 3 items and 2 cycles,
		// the sixth call drops cycles to 0.
		if(++index >= prototypeQueue.Count)
		{
			index = 0;
			cycles--;
		}
		
		// Non-spawnable entries are replaced by a random spawnable prototype, or by null if the
		// helper returns none.
		if (prototype.IsNotSpawnable)
		{
			var classicMapStyle = _epHelper.GetSpawnablePrototypes(prototype);
			if (classicMapStyle == null)
			{
				MTDebug.LogError("this happended!!");
				return null;
			}
			var randomIndex = UnityEngine.Random.Range(0, classicMapStyle.Count);
			return classicMapStyle[randomIndex];
		}
		else
		{
			return prototype;
		}
	}
}
