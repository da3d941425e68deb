/*
 * Grid obstacle view built on ItemView. It picks a skin from the obstacle's type and remaining hp,
 * and plays still, click, break and directional move animations on the Spine skeleton. Hp changes
 * play a break effect first. For a Pretzel the base handling is delayed one second so its break
 * animation can play. Collect animations create a flying object that travels to the level's target
 * display, and blow shakes are halved.
 */
using UnityEngine;
using System.Collections;
using QuabeRex.Actions;
using System.Collections.Generic;

using QuabeRex.Utils;

public class Obstacle : ItemView
{
	protected bool _isJumping = false;

	public ObstacleModel obstacle {
		get {
			return (_model as ObstacleModel);
		}
	}

	#region 更新持有者
	public override void UpdateHolder (Grid grid)
	{
		// The view is reparented under the grid's obstacle holder before its depth is set from its
		// cell.
		grid.GetHolder (GridHolderType.Obstacles).AddChild (this.transform, false);
		this.AdjustZOrder (grid);
	}
	#endregion 更新持有者

	#region 动画相关
	protected override void UpdateAnimSkin (string animName = null, bool loop = false, float startTime = 0)
	{
		string skinName = null;
		// The skin follows hp for layered types, so an IceBlock with hp 3 uses "IceBlock_3". Types
		// not listed leave the skin unchanged.
		switch (obstacle.type) {
		case ObstacleType.Pretzel:
			skinName = "Pretzel_" + obstacle.hp.ToString ();
			break;
		case ObstacleType.Bubble:
			skinName = "Bubble";
			break;
		case ObstacleType.Container:
			skinName = "container_" + obstacle.hp.ToString ();
			break;
		case ObstacleType.IceBlock:
			skinName = "IceBlock_" + obstacle.hp.ToString ();
			break;
		}

		if (skinName != null) {
			this.SetAnimSkin (skinName, animName, loop, startTime);
		}
	}

	public override void OnHPChange ()
	{
		// The effect is played with the hp value already updated on the model.
		EffectController.Current.PlayBreakObstacleEffect (this, obstacle.hp);

		if (obstacle.type == ObstacleType.Pretzel) {
				// 结束动画, 播放一个编结解开的动画
				ShowAnim ("Pretzel" + (obstacle.hp + 1).ToString () + "_break");
				
				StartCoroutine (OnHPChangeAfterSeconds (1f));
		} else {
				base.OnHPChange ();
		}
	}

	public override void UpdateView ()
	{
		// Reapplies the skin and then returns the skeleton to its idle animation.
		base.UpdateView ();
		this.ShowStillAnim ();
	}

	public virtual void ShowJump ()
	{
		if (_isJumping) {
			return;
		}
		if (this.childNode == null) {
			return;
		}

		_isJumping = true;


		// Pretzel and Container obstacles also play their click animation as part of the jump.
		if (this.obstacle.type == ObstacleType.Pretzel || this.obstacle.type == ObstacleType.Container) {
			this.OnClick ();
		}


		// Each half takes 7/49 seconds. The child rises 0.05 while scaling by 27/25, then drops
		// back while scaling by 25/27, so position and scale end where they began before the flag
		// clears.
		this.childNode.gameObject.RunActions (
			new MTSpawn (
			new MTMoveBy (7 / 49f, Vector3.up * 0.05f), 
			new MTScaleBy (7 / 49f, 27 / 25f)
		),
			new MTSpawn (
			new MTMoveBy (7 / 49f, Vector3.down * 0.05f), 
			new MTScaleBy (7 / 49f, 25 / 27f)
		),
			new MTCallFunc (delegate {
			_isJumping = false;
		})
		);
	}
	#endregion 动画相关



	#region 获得动画
	public override bool ShowCollectAnim (int index)
	{
		if (!base.ShowCollectAnim (index)) {
			return false;
		}

		// Returns true only when a flying object was created. Index is at least zero by this point
		// and selects the level target for Pretzel.
		if (this.obstacle.type == ObstacleType.Bubble) {
			GameObject temObj = AssetUtility.CreateBubble ();
			if (temObj != null) {
				temObj.transform.position = this.transform.position;

				EffectController ec = EffectController.Current;
				ec.ItemFlyToTarget (temObj, index, ec.uiEffectsHolder, 0.4f);
				return true;
			}
		} else if (this.obstacle.type == ObstacleType.Pretzel) {
			TargetModel tm = LevelController.Current.level.targets [index];
			GameObject temObj = AssetUtility.CreateFlyingTargetByTargetModel (tm);
			if (temObj != null) {
				temObj.transform.position = this.transform.position;

				EffectController ec = EffectController.Current;
				// 3d变化
				temObj.transform.localScale = new Vector3 (0.9f, 0.9f, 1);
				ec.ItemFlyToTarget (temObj, index, ec.uiEffectsHolder, 0.4f);
				return true;
			}
		}
		return false;
	}
	#endregion 获得动画


	#region 物体状态动画
	public void ShowDisappearAnim ()
	{
		if (this.obstacle.type == ObstacleType.Bubble) {
			// Only Bubble reacts here, going through the full hp-change path with its effect.
			this.OnHPChange ();
		}
	}

	public virtual void OnClick ()
	{
		if (this.obstacle.type == ObstacleType.Pretzel) {
			// The click animation is chosen by current hp; hp 2 plays "Pretzel2_click".
			this.ShowAnim ("Pretzel" + this.obstacle.hp.ToString () + "_click");
		} else if (this.obstacle.type == ObstacleType.Container) {
			this.ShowAnim ("click");
		}
	}

	public void ShowStillAnim ()
	{
		switch (this.obstacle.type) {
		case ObstacleType.Pretzel:
			{
				// Pretzel always idles on the first layer's still animation, whatever its hp.
				this.ShowAnim ("Pretzel1_still");
			}
			break;
		case ObstacleType.Container:
			{
				this.ShowAnim ("still");
			}
			break;
		// Chain obstacles keep whatever animation is already showing.
		case ObstacleType.Chain:
			{
			}
			break;
		case ObstacleType.Bubble:
			{
				this.ShowAnim ("still");
			}
			break;
		default:
			{
				this.ShowAnim ("still");
			}
			break;
		}
	}

	public void ShowHintAnim (Vector2 direction)
	{
		if (this.obstacle.type == ObstacleType.Bubble) {
			this.ShowAnim ("hint" + GetDirectionalName (direction, false), true);
		}
	}

	public void ShowBubbleMove (Vector2 direction, float startTime = 0)
	{
		this.ShowAnim ("move2" + GetDirectionalName (direction, true), false, startTime);
		
	}

	public void ShowBorderBlockAnim (Vector2 direction)
	{
		this.ShowAnim ("move3" + GetDirectionalName (direction, false));
	}

	/// <summary>
	/// Active moves collapse diagonals to up or down, while inactive moves keep them: v2RightUp
	/// plays "move0_u" or "move1_ru".
	/// </summary>
	public void ShowMoveAnim (bool active, Vector2 direction, float startTime = 0)
	{
		if (active) {
			this.ShowAnim ("move0" + GetDirectionalName (direction, false), false, startTime);
		} else {
			this.ShowAnim ("move1" + GetDirectionalName (direction, true), false, startTime);
		}
	}

	public void ShowFallingAnim (Vector2 direction)
	{
		this.ShowAnim ("falling" + GetDirectionalName (direction, false));
	}

	public void ShowDroppedAnim (Vector2 direction)
	{
		this.ShowAnim ("dropped" + GetDirectionalName (direction, false));
	}
	#endregion 物体状态动画

	#region 晃动+


	protected override float GetBlowShakeDirectionScale ()
	{
		return 0.5f;
	}
	#endregion 晃动

	/// <summary>
	/// Calls ItemView's handling directly, so the break effect and Pretzel branch are not repeated
	/// after the wait.
	/// </summary>
	IEnumerator OnHPChangeAfterSeconds (float seconds)
	{
		yield return new WaitForSeconds (seconds);
		base.OnHPChange ();
	}
}
