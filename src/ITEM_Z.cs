/*
 * Holds one static, writable float, mice_z, read without an instance.
 */
using UnityEngine;

public struct ITEM_Z {
	public static float mice_z = -0.1f;
}
