/*
 * Plays a container obstacle's break animation. When the hit kills it and it holds a hidden
 * element, it releases that element through a timed status machine. OnHPChange picks the animation
 * and the first status, Update advances the status on elapsed time, and SetStatus runs each step's
 * one-time work. While waiting, the cell holds a receive lock and the new element is created at
 * zero scale, after which LateUpdate makes it follow the skeleton's "wuping" bone. After the lock
 * is removed, the element is placed in the grid, and Over restores its transform, then calls
 * overCallBack and the base hp handling.
 */
using UnityEngine;
using Spine;
using QuabeRex;
using QuabeRex.Actions;
using System;
using Spine.Unity;

public class ObstacleContainer : Obstacle
{
	enum Status
	{
		None,
		WaitingElement,
		RemoveRecieveLock,
		ChangingHp,
		Over,
	};
	/// <summary>
	/// Seconds after the break starts before the new element is handed to the cell.
	/// </summary>
	const float TIME_INVINCIBLE_ELMENT = 0.35f;
	Status _status = Status.None;
	float _statusTime = 0;
	float _animTime = 0;
	
	public Action overCallBack;
	CellModel cellModel;
	bool _lockAdded = false;
	Element _newElement;
	Transform _newElementTrans;
	Vector3 _initLocalScale;
	public SkeletonRenderer _skeletonRenderer;
	Bone _boneElementFollow;
	/// <summary>
	/// Sum of every position offset applied to the new element, subtracted again in Over.
	/// </summary>
	Vector3 _addedWorldPos;
	/// <summary>
	/// The bone's world position on the previous frame, used to turn bone movement into per-frame
	/// deltas.
	/// </summary>
	Vector3 _lastWorldPos;

	public override void OnHPChange()
	{
		SoundManager.Instance.ElimContainer();
		string animName = null;
		//bc clear mark 已经提前减了一次
		if(obstacle.clearMark && obstacle.hpBeforeClear > 1)
		{
			animName = "broken_" + obstacle.hpBeforeClear + "_0";
		}
		else
		{
			// Otherwise the name is built from hp + 1; for example, hp now at 2 plays "broken_3".
			animName = "broken_" + (obstacle.hp + 1);
		}
		
		ShowAnim(animName);
		// The animation length sets how long ChangingHp lasts and when the release path reaches
		// Over.
		_animTime = anim.Skeleton.Data.FindAnimation(animName).Duration;
		if(model.isDead && obstacle.hidenElement != null)
		{
			SetStatus(Status.WaitingElement);
		}
		else
		{
			SetStatus(Status.ChangingHp);	
		}

		const string EFFECT_NAME = "Effects/Particle/containerbox/containerbox_break";
		Vector3 pos = transform.localPosition;
		pos.z = 0; 
		GameObject containerParticle = EffectController.Current.ShowEffectAndDestroy(EFFECT_NAME, pos);
		if(containerParticle != null)
		{
			ContainerBoxParticlesGroup containerParticleGroup = containerParticle.GetComponent<ContainerBoxParticlesGroup>();
			if(containerParticleGroup != null)
			{
				if(obstacle.clearMark && obstacle.hpBeforeClear > 1)
				{
					containerParticleGroup.UpdateParticlesUseSpoon(obstacle.hpBeforeClear);
				}
				else
				{
					containerParticleGroup.UpdateParticlesDownHp(obstacle.hp + 1);	
				}
			}
		}
	}

    void Update()
    {
		_statusTime += Time.deltaTime;
		switch(_status)
		{
			case Status.WaitingElement:
			if(_statusTime > TIME_INVINCIBLE_ELMENT)
			{
				SetStatus(Status.RemoveRecieveLock);
			}
			break;
			case Status.RemoveRecieveLock:
			// Both waits together add up to the animation length: with a 1.2 s animation, 0.35 s
			// passes in WaitingElement, then 0.85 s here.
			if(_statusTime > _animTime-TIME_INVINCIBLE_ELMENT)
			{
				SetStatus(Status.Over);
			}
			break;
			case Status.ChangingHp:
			if(_statusTime > _animTime)
			{
				SetStatus(Status.Over);
			}
			break;
			case Status.Over:
			break;
		}
    }

	void SetStatus(Status s)
	{
		_statusTime = 0;
		_status = s;
		switch(_status)
		{
			case Status.ChangingHp:
			break;
			case Status.WaitingElement:
			// The flag keeps one release from adding two receive lockers to the cell, and drops
			// into the cell are delayed 0.5 s.
			if(!_lockAdded)
			{
				cellModel = LevelController.Current.currGridView.model.GetActiveCellAt(model.row, model.col);
				cellModel.AddOneRecieveLocker();
				Engine.Instance.SetCellDropDelayTime(cellModel, 0.5f);
				_lockAdded = true;
			}
			else
			{
				Debug.LogError("drop lock added!"+ model.position);
			}
			_lastWorldPos = transform.position;
			obstacle.hidenElement.SetPosition(model.row, model.col);
			_newElement = AssetUtility.CreateElement(obstacle.hidenElement);
			_newElement.borningFromContainer = true;
			_newElementTrans = _newElement.childNode;
			if(_newElementTrans == null)
			{
				Debug.LogError("element childNode is null:" + _newElement.element.type);
				return;
			}
			// The child node is shifted 0.1 along negative z, and the shift is recorded so Over
			// can undo it.
			_newElementTrans.position += new Vector3(0, 0, -0.1f);
			_addedWorldPos += new Vector3(0, 0, -0.1f);
			_skeletonRenderer = anim.GetComponent<SkeletonRenderer>();
			_boneElementFollow = anim.Skeleton.FindBone("wuping");
			_initLocalScale = _newElementTrans.localScale;
			// Starts at zero scale; LateUpdate then sets the scale from the bone each frame.
			_newElementTrans.localScale = Vector3.zero;
			break;
			case Status.RemoveRecieveLock:
			CellModel newCell = LevelController.Current.currGridView.model.GetActiveCellAt(obstacle.row, obstacle.col);
			if (_newElement.element.type == ElementType.Climber)
			{
				LevelController.Current.currGridView.model.climbers.Add(newCell);
			}
			_newElement.ScaleChildNodeToDefalt();
			// The cell model takes the element as its own and no longer carries it as hidden,
			// before the grid view adds it and the receive lock is released.
			newCell.element = obstacle.hidenElement;
			newCell.SetContainerHiddedElement(null);
			LevelController.Current.currGridView.AddItem(_newElement);
			cellModel.ForbidToReceive();
			cellModel.RemoveOneRecieveLocker();
			break;
			case Status.Over:
			if(_newElement != null)
			{
				_newElement.borningFromContainer = false;
			}
			if(_newElementTrans != null)
			{
				_newElementTrans.transform.localScale = _initLocalScale;
				_newElementTrans.localRotation = Quaternion.identity;
			}
			if(_newElementTrans != null)
			{
				// Removes every offset added while following the bone, returning the child node to
				// its position from before the release.
				_newElementTrans.position -= _addedWorldPos;
			}
			_lockAdded = false;
			if(overCallBack != null)
			{
				overCallBack();
			}
			base.OnHPChange();
			break;
		}
	}

	void LateUpdate()
	{
		// Bone following runs only during the two release steps, and only once the renderer,
		// element, child node and bone are all set.
		if(_status == Status.ChangingHp)
		{
			return;
		}
		if(_status == Status.Over)
		{
			return;
		}
		if(_skeletonRenderer == null)
		{
			return;
		}
		if(_newElement == null || _newElementTrans == null)
		{
			return;
		}
		if(_newElement.gameObject == null || !_newElement.gameObject.activeSelf)
		{
			return;
		}

		if(_boneElementFollow == null)
		{
			return;
		}
		// Bone coordinates are in skeleton space, so they are mapped through the animation
		// transform to world space before the frame delta is taken.
		Vector3 pos = anim.transform.TransformPoint(new Vector3(_boneElementFollow.worldX, _boneElementFollow.worldY, 0));
		pos.z = _lastWorldPos.z;
		Vector3 delta = pos - _lastWorldPos;
		_addedWorldPos += delta;
		_lastWorldPos = pos;
		_newElementTrans.position += delta;

		Vector3 rota = anim.transform.rotation.eulerAngles;
		// The rotation adds the bone's world rotation to the animation's z angle, and the scale
		// multiplies the stored scale by the bone's scale.
		_newElementTrans.rotation = Quaternion.Euler(rota.x, rota.y, anim.transform.rotation.eulerAngles.z + _boneElementFollow.WorldRotationX);
		_newElementTrans.localScale = new Vector3(_initLocalScale.x * _boneElementFollow.ScaleX, _initLocalScale.y * _boneElementFollow.ScaleY, _initLocalScale.z);
	}

	public override void OnClick()
	{
		base.OnClick();
		ShowAnim("click");
	}
}
