/*
 * Rescales a prefab's particle effects once, at start, to fit the current camera. Start computes
 * one factor from the main camera's orthographic size in level scenes and divides it by the camera
 * adapter's scale when that scale is nonzero. It applies the factor to the transform, then
 * multiplies the sizes, speeds, forces and widths of legacy emitters and animators, Shuriken
 * systems and trail renderers among the children. Each helper multiplies the current values, so
 * applying it again would compound the scale.
 */
using UnityEngine;

public class ParticleScaleAdapter : MonoBehaviour
{
	void Start ()
	{
		float scaleFactor = 1;
		if (GameManager.Instance.isLevelScene()) {
			// A camera with exactly this orthographic size gives a factor of 1, and twice that
			// size gives 2. Outside level scenes the factor stays 1.
			scaleFactor = Camera.main.orthographicSize / 9.589852f;
		}
		QuabeRex.CameraAdapter adapter = Camera.main.GetComponent <QuabeRex.CameraAdapter> ();
		// The zero check keeps the division from producing infinity. Without an adapter the factor
		// is left unchanged.
		if (adapter != null && adapter.cameraScales () != 0) {
			scaleFactor /= adapter.cameraScales ();
		}
		transform.localScale = new Vector3 (scaleFactor, scaleFactor, scaleFactor);
		ScaleLegacySystems (scaleFactor);
		ScaleShurikenSystems (scaleFactor);
		ScaleTrailRenderers (scaleFactor);
	}

	/**
    * Scale all shuriken systems in the children of this prefab.
    */
	private void ScaleShurikenSystems (float scaleFactor)
	{
		ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem> ();

		foreach (ParticleSystem system in systems) {
			// Gravity is scaled along with speed and size, so particles fall in proportion to the
			// new size.
			system.startSpeed *= scaleFactor;
			system.startSize *= scaleFactor;
			system.gravityModifier *= scaleFactor;
		}
	}

	/**
    * Scale all legacy particle systems in the children of this prefab.
    */
	private void ScaleLegacySystems (float scaleFactor)
	{
		ParticleEmitter[] emitters = GetComponentsInChildren<ParticleEmitter> ();
		ParticleAnimator[] animators = GetComponentsInChildren<ParticleAnimator> ();

		for (int i = 0; i < emitters.Length; ++i) {
			ParticleEmitter emitter = emitters [i];
			// The three velocity vectors are scaled by the same factor as the sizes, so an effect
			// keeps its shape relative to its size.
			emitter.minSize *= scaleFactor;
			emitter.maxSize *= scaleFactor;
			emitter.worldVelocity *= scaleFactor;
			emitter.localVelocity *= scaleFactor;
			emitter.rndVelocity *= scaleFactor;
		}

		for (int i = 0; i < animators.Length; ++i) {
			ParticleAnimator animator = animators [i];
			animator.force *= scaleFactor;
			animator.rndForce *= scaleFactor;
		}
	}

	/**
    * Scale all trail renderers in the children of this prefab.
    */
	private void ScaleTrailRenderers (float scaleFactor)
	{
		TrailRenderer[] renderers = GetComponentsInChildren<TrailRenderer> ();

		foreach (TrailRenderer renderer in renderers) {
			renderer.startWidth *= scaleFactor;
			renderer.endWidth *= scaleFactor;
		}
	}
}
