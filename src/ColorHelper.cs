/*
 * Formats a Color as uppercase #RRGGBBAA hex, truncating each scaled channel.
 */
using UnityEngine;

public class ColorHelper  {

	public static string ColorToString(Color color)
	{

		return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", (int)(color.r * 255), (int)(color.g * 255), (int)(color.b * 255), (int)(color.a * 255));

	}
}
