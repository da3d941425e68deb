/*
 * Passes trigger entries on its collider to the linked DuckMomAnimal, if one is set.
 */
using UnityEngine;

public class DuckMomCollider : MonoBehaviour
{
	public DuckMomAnimal duckMomAnim;
	void OnTriggerEnter(Collider other)
	{
		if (duckMomAnim != null)
		{
			duckMomAnim.OnTriggerEnter(other);
		}
	}
}
