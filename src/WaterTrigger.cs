/*
 * Shows the water effect on a MapCharactorObject collider that enters or stays in this trigger and
 * hides it on exit. While the character is inside, the effect height is set to this object's world
 * Y.
 */
using UnityEngine;

public class WaterTrigger : MonoBehaviour {

	void OnTriggerEnter(Collider other)
	{
		// Colliders without a MapCharactorObject are ignored here and in the other two handlers.
		MapCharactorObject mco = other.GetComponent<MapCharactorObject> ();
		if (mco == null)
			return;
		mco.SetWaterEffectVisiable (true);
	}

	void OnTriggerStay(Collider other)
	{
		MapCharactorObject mco = other.GetComponent<MapCharactorObject> ();
		if (mco == null)
			return;
		mco.SetWaterEffectVisiable (true);
		// The height is updated on every stay callback, so it follows this trigger's current
		// position.
		mco.SetWaterEffectHeight (transform.position.y);
	}
	void OnTriggerExit(Collider other)
	{
		MapCharactorObject mco = other.GetComponent<MapCharactorObject> ();
		if (mco == null)
			return;
		mco.SetWaterEffectVisiable (false);
	}
}
