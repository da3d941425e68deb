/*
 * Base view for a grid item. It holds an ItemModel and turns it into a Spine skeleton's skin,
 * animations, position and depth inside the level's current grid. Assigning model runs setup in a
 * fixed order: InitView, then UpdateView, then PostInitView. Subclasses override these hooks,
 * along with UpdateAnimSkin and UpdateHolder, to choose skins and parent nodes. The
 * SkeletonAnimation is looked up lazily and cached until OnRecycled clears it. The first child
 * transform is cached as the target of shake tweens, and LevelController.Current supplies the grid
 * mask and grid view.
 */
using UnityEngine;

using QuabeRex.Utils;
using QuabeRex.Actions;

using Spine.Unity;
using Spine;

public abstract class ItemView : MonoBehaviour
{
	// 是否遮罩
	private bool _isGridMasked = false;
	public virtual bool isGridMasked {
		get { return _isGridMasked; }
		// The flag is stored even when there is no current level or grid mask, so SetAnimSkin can
		// still read it later to reapply the mask.
		set {
			_isGridMasked = value;

			LevelController lc = LevelController.Current;
			if (lc != null) {
				GridMask gm = lc.gridMask;
				if (gm != null) {
					if (_isGridMasked) {
						gm.MaskGameObject (this.gameObject);
					} else {
						gm.UnmaskGameObject (this.gameObject);
					}
				}
			}
		}
	}

	#region 缓存物体
	[HideInInspector]
	public GameObject pooledObj;
	#endregion 缓存物体


	#region 晃动
	[HideInInspector]
	public Transform childNode;
	[HideInInspector]
	public Vector3 childNodeInitLocalPos;
	[HideInInspector]
	public Vector3 childNOdeInitLocalScale;
	/// <summary>
	/// Restores the scale captured in InitView, undoing any scaling applied to the child node by
	/// tweens.
	/// </summary>
	public void ScaleChildNodeToDefalt() {
		if (childNode != null) {
			childNode.transform.localScale = childNOdeInitLocalScale;
		}
	}
	bool _isBlowShaking = false;
	public bool isBlowShaking {
		get { return _isBlowShaking; }
	}
	protected virtual float GetBlowShakeDirectionScale() {
		return 1;
	}
	/// <summary>
	/// Only one shake runs at a time, and only on a living item that has a child node. The move
	/// lasts as long as the curve's last key time, and the final callback clears the flag so the
	/// next shake can start.
	/// </summary>
	public virtual void BlowShake(AnimationCurve curve, Vector2 direction) {
		if (_isBlowShaking) {
			return;
		}

		if (this.childNode == null) {
			return;
		}

		if (this.model.isDead) {
			return;
		}

		_isBlowShaking = true;


		// Subclasses can damp the offset; with Obstacle's 0.5, a direction of (1,0) moves the
		// child by (0.5,0).
		direction *= GetBlowShakeDirectionScale();



		MTFiniteTimeAction[] oriActions = new MTFiniteTimeAction[] {
			new MTCurveMoveBy(curve, curve.keys[curve.keys.Length - 1].time, direction),
			new MTCallFunc (delegate {
				_isBlowShaking = false;
			})
		};




		childNode.gameObject.RunActions (oriActions);
	}
	#endregion 颤抖









	#region 扫描板相关



	// 扫描板相关
	[HideInInspector]
	public bool leftUpActive = true;
	[HideInInspector]
	public bool leftDownActive = true;
	[HideInInspector]
	public bool rightUpActive = true;
	[HideInInspector]
	public bool rightDownActive = true;

	Vector3 _originalScale;
	bool _scaleFlag;
	/// <summary>
	/// The first shrink saves the current scale and sets 0.1 on each axis; further shrink calls
	/// return early while the flag is set. Recovery restores the saved scale only if a shrink has
	/// happened.
	/// </summary>
	public void ScaleForPlank (bool isRecover)
	{
		if (isRecover) {
			if (_scaleFlag) {
				transform.localScale = _originalScale;
			}
		} else {
			if (_scaleFlag) {
				return;
			}
			_scaleFlag = true;
			_originalScale = transform.localScale;
			transform.localScale = new Vector3 (0.1f, 0.1f, 0.1f);
		}
	}

	#endregion 扫描板相关












	#region 数据容器
	protected ItemModel _model;
	public virtual ItemModel model {
		get {
			return _model;
		}
		// The order matters: InitView parents the view and caches the child node before UpdateView
		// applies the skin, and PostInitView runs last for subclass extras.
		set {
			_model = value;
			InitView ();
			UpdateView ();
			PostInitView ();
		}
	}

	protected string _animPrefix;
	public string AnimPrefix {
		get {
			return _animPrefix;
		}
	}
	#endregion 数据容器


	#region 动画

	protected float _zOffset = 0;

	protected SkeletonAnimation _anim;
	/// <summary>
	/// Finds the first SkeletonAnimation in children on first access. It then calls ResetComplete
	/// on its state and subscribes OnAnimCompleteDelegate, so completion events reach this view.
	/// </summary>
	public SkeletonAnimation anim {
		get {
			if (_anim == null && this.gameObject != null) {
				_anim = this.gameObject.GetComponentInChildren<SkeletonAnimation> ();
				if (_anim != null) {
					_anim.state.ResetComplete ();
					_anim.state.Complete += OnAnimCompleteDelegate;
				}
			}
			return _anim;
		}
	}

	MeshRenderer _spriteRenderer;

	MeshRenderer spriteRenderer {
		get {
			if (_spriteRenderer == null && this.gameObject != null) {
				_spriteRenderer = GetComponent<MeshRenderer> ();
				if (_spriteRenderer == null) {
					_spriteRenderer = this.gameObject.GetComponentInChildren<MeshRenderer> ();
				}
			}
			return _spriteRenderer;
		}
	}



	public virtual void OnRecycled ()
	{
		// Going through the getter means a component not yet cached is found and subscribed first,
		// then unsubscribed and dropped.
		if (anim != null) {
			_anim.state.Complete -= OnAnimCompleteDelegate;
			_anim = null;
		}
	}

	public virtual void OnAnimCompleteDelegate (TrackEntry trackEntry)
	{

	}

	public string animSkin {
		get {
			if (anim != null) {
				return _anim.Skeleton.Skin.Name;
			}
			return null;
		}
	}

	public virtual int row {
		get { return _model.row;}
	}

	public virtual int col {
		get { return _model.col;}
	}
	protected virtual void UpdateAnimSkin (string animName = null, bool loop = false, float startTime = 0)
	{
		// Base behaviour only hides a dead item; subclasses choose the actual skin.
		if (_model.isDead) {
			gameObject.SetActive (false);
		}
	}

	public void SetAnimSkin (string skinName, string animName = null, bool loop = false, float startTime = 0)
	{
		if (skinName != null && anim != null) {
			_anim.Skeleton.SetSkin (skinName);
			if (this.isGridMasked) {
				// 原来是因为，spine动画加载资源时，有时候会替换掉带有mask属性的材质球
				LevelController.Current.gridMask.MaskGameObject (_anim.gameObject);
			}

			if (animName != null) {
				ShowAnim (animName, loop, startTime);
			}
		}
	}

	public string GetAnimSkin ()
	{
		return _anim.initialSkinName;
	}

	/// <summary>
	/// A dead model removes the view through the current grid; otherwise the skin is refreshed from
	/// the model.
	/// </summary>
	public virtual void OnHPChange ()
	{
		if (_model.isDead) {
			DestroySelf ();
		} else {
			UpdateView ();
		}
	}

	public virtual void DestroySelf ()
	{
		if (LevelController.Current != null) {
			Grid gridView = LevelController.Current.currGridView;
			if (gridView != null) {
				gridView.DestroyItem (this, true);
			}
		}
	}

	public virtual void UpdateView ()
	{
		UpdateAnimSkin ();
	}

	protected virtual void InitView ()
	{
		_isBlowShaking = false;

		Grid grid = LevelController.Current.currGridView;
		if (grid != null) {
			UpdateHolder (grid); 
		}

		// A default mix of zero makes each animation switch take effect at once, with no
		// crossfade.
		anim.AnimationState.Data.DefaultMix = 0;
		if (this.transform.childCount > 0) {
			this.childNode = this.transform.GetChild (0);
			this.childNodeInitLocalPos = this.childNode.localPosition;
			this.childNOdeInitLocalScale = this.childNode.localScale;
		}

		// 扫描板初始隐藏方向
		leftUpActive = true;
		leftDownActive = true;
		rightUpActive = true;
		rightDownActive = true;
	}

	protected virtual void PostInitView ()
	{
		
	}

	public virtual bool ShowCollectAnim (int index)
	{
		if (index < 0) {
			return false;
		}
		return true;
	}

	public virtual void ResetPosition ()
	{
		// Grid columns map to x and rows to y, and the current depth is kept.
		this.transform.localPosition = new Vector3 (this.col, this.row, this.transform.localPosition.z);
	}

	public virtual void ShowAnim (string animName, bool loop = false, float startTime = 0, bool setUpPose = true)
	{
		if (anim == null) {
			return;
		}

		if (_anim.Skeleton.Data.FindAnimation (animName) == null) {
			return;
		}

		// Clearing the name first lets a request for the animation that is already playing restart
		// it. Update(startTime) then advances it, so it begins startTime seconds in.
		_anim.AnimationName = null;
		_anim.loop = loop;
		if (setUpPose) {
			_anim.Skeleton.SetToSetupPose ();
		}

		_anim.AnimationName = animName;
		_anim.Update (startTime);
	}

	public virtual void AddAnim (string animName, bool loop = false, float delay = 0)
	{
		if (anim == null) {
			return;
		}
		anim.AnimationState.AddAnimation (0, animName, loop, delay);
	}

	public virtual void AdjustZOrder (Grid grid)
	{
		// 分层级
		Vector3 temP = this.transform.localPosition;
		// Depth is the grid's value for this cell plus the view's own offset, so items in one cell
		// can be layered apart.
		temP.z = grid.GetZOrder (this.model.row, this.model.col) + _zOffset;
		this.transform.localPosition = temP;
	}

	public virtual void UpdateHolder (Grid grid)
	{
		
	}

	/// <summary>
	/// Unless hasHorizontalInfo is set, diagonals collapse to up or down: v2LeftUp gives "_u"
	/// instead of "_lu". A direction matching none of the cases gives an empty suffix.
	/// </summary>
	public string GetDirectionalName (Vector2 direction, bool hasHorizontalInfo = false)
	{
		if (!hasHorizontalInfo) {
			
			if (direction == DirectionUtil.v2LeftUp || direction == DirectionUtil.v2RightUp) {
				direction = Vector2.up;
			} else if (direction == DirectionUtil.v2LeftDown || direction == DirectionUtil.v2RightDown) {
				direction = Vector2.down;
			}
		}

		string temResult = string.Empty;
		if (direction == Vector2.up) {
			temResult = "_u";
		} else if (direction == Vector2.right) {
			temResult = "_r";
		} else if (direction == Vector2.down) {
			temResult = "_d";
		} else if (direction == Vector2.left) {
			temResult = "_l";
		} else if (direction == DirectionUtil.v2LeftUp) {
			temResult = "_lu";
		} else if (direction == DirectionUtil.v2RightUp) {
			temResult = "_ru";
		} else if (direction == DirectionUtil.v2LeftDown) {
			temResult = "_ld";
		} else if (direction == DirectionUtil.v2RightDown) {
			temResult = "_rd";
		}
		return temResult;
	}
	#endregion
}
