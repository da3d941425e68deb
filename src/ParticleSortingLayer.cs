/*
 * Inspector-set data only: a sorting order, particle objects and an integer array, with no
 * behavior.
 */
using UnityEngine;

public class ParticleSortingLayer : MonoBehaviour
{
	public int sortingOrder;
	public GameObject[] particles;
	public int[] fudges;
}
