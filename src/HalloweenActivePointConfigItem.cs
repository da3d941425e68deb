/*
 * One active-point row: a period, a progress value and the point names unlocked there. Rows sort
 * by period and then by progress.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

public class HalloweenActivePointConfigItem : System.IComparable
{
	public int period;
	public int progress;
	public List<string> activePoins;

	public HalloweenActivePointConfigItem(MTJSONObject json)
	{
		int period = json.GetInt("period", 0);
		int progress = json.GetInt("progress", 0);
		List<MTJSONObject> ActivePoints = json.Get("ActivePoint").list;
		this.period = period;
		this.progress = progress;
		activePoins = new List<string>();
		for(int i=0;i<ActivePoints.Count;++i)
		{
			// Each element of the "ActivePoint" array adds its string value.
			activePoins.Add(ActivePoints[i].s);
		}
	}

	public int CompareTo(object obj)
	{
		HalloweenActivePointConfigItem item = obj as HalloweenActivePointConfigItem;
		if (item == null)
		{
			// A null or foreign object sorts after this row. Otherwise (1,5) comes before (2,0),
			// and (2,3) comes before (2,7).
			return -1;
		}
		if (this.period > item.period)
		{
			return 1;
		}
		if(this.period < item.period)
		{
			return -1;
		}
		if(this.progress > item.progress)
		{
			return 1;
		}
		if(this.progress < item.progress)
		{
			return -1;
		}
		return 0;
	}
}
