/*
 * Instantiates a sub-particle prefab from _subPath during Awake and attaches it at local origin.
 * It goes under _parentTrans, or under this object when that field is empty.
 */
using UnityEngine;

public class ParticleLoadSubset : MonoBehaviour {

	[Header ("子粒子的路径")]
	public string _subPath;

	[Header("子粒子的父节点(可以空)")]
	public Transform _parentTrans;

	void Awake () {
		GameObject go = AssetUtility.InstantiatePrefab (_subPath);
		if (go == null) {
			MTDebug.LogError ("Subparticle is null.");
			return;
		}

		if (_parentTrans == null) {
			_parentTrans = transform;
		}

		// Passing false keeps the prefab's local values instead of its world pose; the position is
		// then zeroed relative to the parent.
		go.transform.SetParent (_parentTrans, false);
		go.transform.localPosition = Vector3.zero;
	}
}
