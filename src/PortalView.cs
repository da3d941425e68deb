/*
 * Sets a teleporter cell's idle animation and rotation from its CellModel whenever a model is
 * assigned.
 */
using UnityEngine;
using Spine.Unity;

public class PortalView : MonoBehaviour
{
	private CellModel _model;

	public PortalView ()
	{
	}

	public CellModel model {
		get { return this._model; }
		// Assigning a model reapplies orientation at once; the model must not be null.
		set {
			this._model = value;
			this.OnDirectionChange ();
		}
	}

	/// <summary>
	/// Entry portals use still_bth and others still_top. For entry and exit alike, down gives 0, up
	/// 180, left 270 and right 90 degrees. Any other direction, or a cell with neither flag, keeps
	/// 0.
	/// </summary>
	private void OnDirectionChange()
	{
		SkeletonAnimation anim = this.gameObject.GetComponent<SkeletonAnimation>();
		if (anim != null) {
			anim.loop = true;
			if (this._model.isInTeleporter) {
				anim.AnimationName = "still_bth";
			} else {
				anim.AnimationName = "still_top";
			}
		}

		float rot = 0;
		Vector2 dir = this._model.direction;
		if (this._model.isInTeleporter && dir == Vector2.down) {
			rot = 0;
		} else if (this._model.isInTeleporter && dir == Vector2.up) {
			rot = 180;
		}

		if (this._model.isOutTeleporter && dir == Vector2.down) {
			rot = 0;
		} else if (this._model.isOutTeleporter && dir == Vector2.up) {
			rot = 180;
		}

		if (this._model.isInTeleporter && dir == Vector2.left) {
			rot = 270;
		} else if (this._model.isInTeleporter && dir == Vector2.right) {
			rot = 90;
		}

		if (this._model.isOutTeleporter && dir == Vector2.left) {
			rot = 270;
		} else if (this._model.isOutTeleporter && dir == Vector2.right) {
			rot = 90;
		}
		this.transform.localEulerAngles = new Vector3 (0, 0, rot);
	}

}
