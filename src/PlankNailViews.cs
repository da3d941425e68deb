/*
 * Builds and plays a row of nail strike animations along one edge of a multi-cell object. InitView
 * lays out one skeleton per gap between columns, and PlayElimAnim then strikes them one by one in
 * random order.
 */
using UnityEngine;
using Spine.Unity;
using System.Collections.Generic;
using System.Collections;
using QuabeRex.Actions;
using QuabeRex;

public class PlankNailViews : MonoBehaviour
{
	private const string ANIM_NAME_ELIM = "strike";

	[SerializeField]
	private SkeletonAnimation _anim;
	private List<SkeletonAnimation> _animList;
	private float _inveralTime = 0.1f;

	public PlankNailViews()
	{
	}

	/// <summary>
	/// Reuses the serialized skeleton as the first nail and clones it for the rest, so colSpan 3
	/// gives two nails at x 0.5 and 1.5, each on the given row.
	/// </summary>
	public void InitView(int colSpan, float row)
	{
		this._animList = new List<SkeletonAnimation>();

		for (int i = 0; i < colSpan - 1; ++i) {
			SkeletonAnimation newAnim = this._anim;
			if (i > 0) {
				newAnim = Object.Instantiate(this._anim);
			}
			if (newAnim == null) {
				MTDebug.LogError("The nail SkeletonAnimation created failed!");
				continue;
			}

			newAnim.transform.parent = this.transform;
			newAnim.transform.localPosition = new Vector3(i + 0.5f, row, 0);
			this._animList.Add(newAnim);
		}
	}

	public void PlayElimAnim()
	{
		this.StartCoroutine(this.ExecPlayElimAnim());
	}

	/// <summary>
	/// Every pass removes the nail it struck, so the list ends empty and later calls strike
	/// nothing.
	/// </summary>
	private IEnumerator ExecPlayElimAnim()
	{
		while (this._animList.Count > 0) {
			int random = MTRandom.GetRandomInt(0, this._animList.Count - 1);
			this._animList[random].AnimationState.SetAnimation(0, ANIM_NAME_ELIM, false);
			this._animList.RemoveAt(random);

			yield return new WaitForSeconds(this._inveralTime);
		}
	}
}
