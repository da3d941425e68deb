/*
 * Launches task reward icons from a pool of MapUiTaskFlyStar objects, staggered 0.12 s apart, and
 * only the last one gets the completion callback.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapUiTaskFlyStars : MonoBehaviour
{
	public enum PropType
	{
		Star,
		Coin,
	}

	public PropType propType;
	public List<MapUiTaskFlyStar> stars = new List<MapUiTaskFlyStar>();

	public void Fly(int count, Vector3 targetPos, System.Action over)
	{
		// With nothing to fly, the callback runs immediately.
		if (count <= 0) {
			if (over != null) {
				over ();
			}
			return;
		}
		// Any positive count becomes 1 here, so only stars[0] flies, with no delay, and it
		// receives the callback.
		count = 1;

		// 延长列表长度
		if(count > stars.Count)
		{
			// The pool grows by cloning stars[0], reset and hidden under this transform, so the
			// list must hold at least one star.
			int addedCount = count - stars.Count;
			for (int i = 0; i < addedCount; i++)
			{
				MapUiTaskFlyStar tmp = stars[0];
				MapUiTaskFlyStar star = GameObject.Instantiate<MapUiTaskFlyStar>(tmp);
				star.transform.parent = transform;
				stars.Add(star);
				star.transform.localScale = Vector3.one;
				star.transform.localPosition = Vector3.zero;
				star.transform.localRotation  = Quaternion.identity;
				star.gameObject.SetActive(false);
			}
		}

		for (int i = 0; i < count - 1; i++) {
			stars [i].gameObject.SetActive (true);
			stars [i].Fly (propType, targetPos, i*0.12f, null);
		}
		stars [count - 1].Fly (propType, targetPos, (count-1)*0.12f, over);
	}
}
