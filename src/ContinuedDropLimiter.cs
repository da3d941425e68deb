/*
 * Tracks runs of one repeated color for ReachLimit.
 */
using UnityEngine;

public class ContinuedDropLimiter
{
	public ElementColor lastColor;
	public int lastCount;
	const int MAX_CONTINUE_COLOR_DROP = 3;

	public ContinuedDropLimiter()
	{
		lastColor = ElementColor.None;
		lastCount = 0;
	}

	public bool ReachLimit(ElementColor color)
	{
		// lastCount is 0 on a run's first color, so five same-color counts in a row are needed
		// before this returns true.
		if (lastCount > MAX_CONTINUE_COLOR_DROP && color == lastColor)
		{
			return true;
		}

		return false;
	}
	public void CountColor(ElementColor color)
	{
		if (color == lastColor && color != ElementColor.None)
		{
			lastCount++;
		}
		else
		{
			lastColor = color;
			lastCount = 0;
		}
	}
}
