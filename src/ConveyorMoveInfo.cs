/*
 * Carries the contents of one conveyor cell to the next cell. OnStart lifts each movable
 * occupant's model off the source cell and keeps its view transform; an empty cell counts as
 * finished at once. OnUpdate slides the views toward the target until they reach or pass it, then
 * snaps them into place. OnDone writes the models into the target cell. For a teleport entrance,
 * fake copies leave the source cell along its out direction while the real views jump to just
 * before the target's entrance. The fakes are destroyed in OnDone.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

public class ConveyorMoveInfo
{
	private Grid _gridView;
	private ElementModel _element;
	private ObstacleModel _obstalce;
	private AdditionModel _addition;
	private JamView _jamView;
	private DyeRug _dyeRug;
	private RoadNodeModel _roadNodeModel;
	private CollectionModel _collectionModel;
	private List<Transform> _viewsTransform;
	private List<Transform> _fakeViewsTransform;
	private CellModel _fromCell;
	private CellModel _targetCell;
	private Vector2 _targetPos;
	/// <summary>
	/// A copy of the target element's MinPosWeight, taken in OnStart. When present, OnDone hands it
	/// to the element arriving here.
	/// </summary>
	private Dictionary<CellModel, int> _targetMinPosWeights;
	private List<ItemView> temporaryMaskedObjects;
	private Vector2 _conveyorDirection;
	private int _dirRow;
	private int _dirCol;
	private bool _isTeleIn;
	private bool _isLowered;
	private bool _firstUpdateFlag;
	private List<float> _localZSaved;
	private bool _finished;

	/// <summary>
	/// _targetPos stores the column as x and the row as y. This matches the local grid coordinates
	/// that MoveViews and Arrived write.
	/// </summary>
	public ConveyorMoveInfo(CellModel fromCell, CellModel toCell, Grid gridView)
	{
		_finished = false;
		_gridView = gridView;
		_viewsTransform = new List<Transform>();
		_conveyorDirection = fromCell.conveyor.outDirection;
		_isTeleIn = fromCell.conveyor.isTeleIn;
		_isLowered = fromCell.conveyor.isLowered;
		_targetPos = new Vector2(toCell.col, toCell.row);
		_targetCell = toCell;
		_fromCell = fromCell;
		_dirCol = (int)_conveyorDirection.x;
		_dirRow = (int)_conveyorDirection.y;
	}

	public bool Finished
	{
		get
		{
			return _finished;
		}
	}

	public bool OnStart()
	{
		// A new dictionary is built here, so the snapshot is not shared with the element that
		// currently occupies the target.
		if (_targetCell.element != null && _targetCell.element.MinPosWeight != null)
		{
			_targetMinPosWeights = new Dictionary<CellModel, int>();
			foreach (KeyValuePair<CellModel, int> kv in _targetCell.element.MinPosWeight)
			{
				_targetMinPosWeights.Add(kv.Key, kv.Value);
			}
		}
		CellModel fromCellModel = _fromCell;
		Grid gridView = _gridView;
		if (fromCellModel.element != null)
		{
			_element = fromCellModel.element;
			_viewsTransform.Add(gridView.GetElement(_element).transform);
			fromCellModel.ReplaceElement(null);
		}
		if (fromCellModel.obstacle != null)
		{
			_obstalce = fromCellModel.obstacle;
			_viewsTransform.Add(gridView.GetObstacle(_obstalce).transform);
			fromCellModel.obstacle = null;
		}
		// Only additions flagged IsConvey ride the belt. Other additions stay on the source cell.
		if (fromCellModel.addition != null && fromCellModel.addition.IsConvey)
		{
			_addition = fromCellModel.addition;
			_viewsTransform.Add(gridView.GetAddition(_addition).transform);
			fromCellModel.addition = null;
		}
		if (fromCellModel.hasJam)
		{
			_jamView = gridView.GetJamView(fromCellModel);
			_viewsTransform.Add(_jamView.transform);
			fromCellModel.hasJam = false;
			gridView.RemoveJamView(fromCellModel, false);
		}
		if (fromCellModel.dyeRug != null)
		{
			_dyeRug = fromCellModel.dyeRug;
			_viewsTransform.Add(gridView.GetDyeRugView(_dyeRug).transform);
			fromCellModel.dyeRug = null;
		}
		if (fromCellModel.HasRoadNode())
		{
			_roadNodeModel = fromCellModel.roadNodeModel;
			_viewsTransform.Add(gridView.GetRoadNodeView(_roadNodeModel).transform);
			fromCellModel.roadNodeModel = null;
		}
		if (fromCellModel.HasCollection())
		{
			// Only Antique and Mice collections are carried. No fake copy is made for them on
			// teleport.
			if (fromCellModel.collectionModel.type == CollectionType.Antique || fromCellModel.collectionModel.type == CollectionType.Mice)
			{
				_collectionModel = fromCellModel.collectionModel;
				_viewsTransform.Add(gridView.GetCollection(_collectionModel).transform);
				fromCellModel.collectionModel = null;
			}
		}
		// Nothing was lifted, so nothing will animate. Returning true lets the command subtract
		// this move from its unfinished count at once.
		if (_viewsTransform.Count == 0)
		{
			_finished = true;
			return true;
		}
		// On a teleport, motion follows the target's in direction instead of the source's out
		// direction. _conveyorDirection is left as it was, so MoveFakeItemView still carries the
		// fakes out of the source cell.
		if (_isTeleIn)
		{
			_dirCol = (int)_targetCell.conveyor.inDirection.x;
			_dirRow = (int)_targetCell.conveyor.inDirection.y;
			_fakeViewsTransform = new List<Transform>();
			if (_element != null)
			{
				ItemView fakeElementView = AssetUtility.CreateElement(_element, true);
				AddFakeItem(fakeElementView.transform, _gridView.GetHolder(GridHolderType.Elements));
				if (_element.isFlyMob)
				{
					CheckThenHandleFlyMob(fakeElementView as Element);
				}
			}
			if (_obstalce != null)
			{
				ItemView fakeObstacleView = AssetUtility.CreateObstacle(_obstalce, true);
				AddFakeItem(fakeObstacleView.transform, _gridView.GetHolder(GridHolderType.Obstacles));
			}
			if (_addition != null)
			{
				Addition fakeAdditionView = AssetUtility.CreateAddition(_addition, true);
				AddFakeItem(fakeAdditionView.transform, _gridView.GetHolder(GridHolderType.Addition));
			}
			if (_jamView != null)
			{
				JamView fakeJamView = AssetUtility.CreateJamView(_fromCell, true);
				AddFakeItem(fakeJamView.transform, _gridView.GetHolder(GridHolderType.Jams));
			}
			if (_dyeRug != null)
			{
				DyeRugView fakeDyeRugView = AssetUtility.CreateDyeRug(_dyeRug, true);
				AddFakeItem(fakeDyeRugView.transform, _gridView.GetHolder(GridHolderType.DyeRug));
			}
			if (_roadNodeModel != null)
			{
				RoadNodeView fakeRoadNodeView = AssetUtility.CreateRoadNodeView(_roadNodeModel);
				AddFakeItem(fakeRoadNodeView.transform, _gridView.GetHolder(GridHolderType.Road));
			}
			if (_isLowered)
			{
				TemporarilyChangeZ(_fakeViewsTransform);
			}
		}
		return false;
	}

	private void SaveZ()
	{
		_localZSaved = new List<float>();
		for (int i = 0; i < _viewsTransform.Count; i++)
		{
			_localZSaved.Add(_viewsTransform[i].localPosition.z);
		}
	}

	private void LoadZ()
	{
		for (int i = 0; i < _viewsTransform.Count; i++)
		{
			Vector3 pos = _viewsTransform[i].localPosition;
			_viewsTransform[i].localPosition = new Vector3(pos.x, pos.y, _localZSaved[i]);
		}
	}

	/// <summary>
	/// Returns how far the view has gone past the target along the moving axis, signed by
	/// direction. For example, with _dirCol = 1, target x 3, current x 2.9 and inc 0.2, x becomes
	/// 3.1 and the result is 0.1, so the move counts as arrived. If both directions are non-zero,
	/// the row result overwrites the column result.
	/// </summary>
	private float MoveViews(Transform viewTransform, float deltaTime)
	{
		float inc = GameConfig.CONVEYOR_MOVE_SPEED * deltaTime; // the movement between these two points 
		Vector2 curPos = viewTransform.localPosition;
		float finishDis = -1;
		if (_dirCol != 0)
		{
			curPos.x += _dirCol * inc;
			finishDis = (curPos.x - _targetPos.x) * _dirCol;
		}
		if (_dirRow != 0)
		{
			curPos.y += _dirRow * inc;
			finishDis = (curPos.y - _targetPos.y) * _dirRow;
		}
		TransformUtil.SetPositionXY(viewTransform, curPos.x, curPos.y);
		return finishDis;
	}

	private void MoveFakeItemView(Transform viewTransform, float deltaTime)
	{
		float inc = GameConfig.CONVEYOR_MOVE_SPEED * deltaTime; // the movement between these two points 
		Vector2 curPos = viewTransform.localPosition;
		curPos += _conveyorDirection * inc;
		TransformUtil.SetPositionXY(viewTransform, curPos.x, curPos.y);
	}

	/// <summary>
	/// Runs on the first update of a teleport move. Every real view is placed one cell before the
	/// target's entrance, at target minus inDirection. For example, target (5,2) with inDirection
	/// (1,0) gives (4,2), and the views then slide in along +x. Real views are masked and recorded
	/// so Arrived can unmask them. Fakes are masked too but not recorded, since OnDone recycles
	/// them.
	/// </summary>
	private void HandleTeleCross()
	{
		Vector2 target = _targetPos + _targetCell.conveyor.inDirection * -1f;
		for (int i = 0; i < _viewsTransform.Count; i++)
		{
			TransformUtil.SetPositionXY(_viewsTransform[i], target.x, target.y);
			ItemView itemView = _viewsTransform[i].gameObject.GetComponent<ItemView>();
			if (itemView != null)
			{
				if (CheckThenMaskItemView(itemView))
				{
					if (temporaryMaskedObjects == null)
					{
						temporaryMaskedObjects = new List<ItemView>();
					}
					temporaryMaskedObjects.Add(itemView);
				}
			}
		}
		if (_fakeViewsTransform != null)
		{
			for (int i = 0; i < _fakeViewsTransform.Count; i++)
			{
				ItemView fakeView = _fakeViewsTransform[i].gameObject.GetComponent<ItemView>();
				if (fakeView != null)
				{
					CheckThenMaskItemView(fakeView);
				}
			}
		}
		if (_isLowered)
		{
			// The z values are saved before TemporarilyChangeZ, so that Arrived can restore them
			// through LoadZ.
			SaveZ();
			TemporarilyChangeZ(_viewsTransform);
		}
		if (_element != null && _element.isFlyMob)
		{
			CheckThenHandleFlyMob(_gridView.GetElement(_element));
		}
	}

	private bool CheckThenMaskItemView(ItemView view)
	{
		// Updates the animation before masking. The method always returns true, so every real view
		// is recorded for unmasking.
		view.anim.LateUpdate();
		view.isGridMasked = true;
		return true;
	}

	public bool OnUpdate(float deltaTime)
	{
		if (_isTeleIn && !_firstUpdateFlag)
		{
			HandleTeleCross();
			_firstUpdateFlag = true;
		}
		float finishedDis = -1;
		// Every view gets the same step. Only the last view's distance decides arrival.
		for (int i = 0; i < _viewsTransform.Count; i++)
		{
			finishedDis = MoveViews(_viewsTransform[i], deltaTime);
		}
		if (_fakeViewsTransform != null)
		{
			for (int i = 0; i < _fakeViewsTransform.Count; i++)
			{
				MoveFakeItemView(_fakeViewsTransform[i], deltaTime);
			}
		}
		if (finishedDis >= 0)
		{
			Arrived();
			_finished = true;
		}
		return _finished;
	}

	/// <summary>
	/// Snaps the views exactly onto the target cell so the overshoot from the last step is removed.
	/// It then clears the temporary masks and restores the lowered z values.
	/// </summary>
	private void Arrived()
	{
		for (int g = 0; g < _viewsTransform.Count; g++)
		{
			TransformUtil.SetPositionXY(_viewsTransform[g], _targetPos.x, _targetPos.y);
		}
		if (temporaryMaskedObjects != null)
		{
			for (int i = 0; i < temporaryMaskedObjects.Count; i++)
			{
				temporaryMaskedObjects[i].isGridMasked = false;
			}
		}
		if (_localZSaved != null)
		{
			LoadZ();
		}
	}

	/// <summary>
	/// Writes each carried model into the target cell and sets its position. The jam view and
	/// collection are registered with the grid at the new cell.
	/// </summary>
	public void OnDone()
	{
		int row = _targetCell.row;
		int col = _targetCell.col;
		if (_element != null)
		{
			_element.SetPosition(row, col);
			// The snapshot from OnStart is used when one was taken. Otherwise the weight is
			// recomputed for the target cell.
			if (_targetMinPosWeights != null)
			{
				_element.MinPosWeight = _targetMinPosWeights;
			}
			else
			{
				_element.UpdateMinPosWeight(_targetCell);
			}
			_targetCell.AddElement(_element);
			if (_isTeleIn && _element.isFlyMob)
			{
				_gridView.GetElement(_element).ShowStillAnim();
			}
		}
		if (_obstalce != null)
		{
			_obstalce.SetPosition(row, col);
			_targetCell.obstacle = _obstalce;
		}
		if (_addition != null)
		{
			_addition.SetPosition(row, col);
			_targetCell.addition = _addition;
			_addition.cellModel = _targetCell;
		}
		if (_dyeRug != null)
		{
			_dyeRug.SetPosition(row, col);
			_targetCell.dyeRug = _dyeRug;
		}
		if (_roadNodeModel != null)
		{
			_roadNodeModel.SetPosition(row, col);
			_targetCell.roadNodeModel = _roadNodeModel;
		}
		if (_jamView != null)
		{
			_gridView.AddJamView(_targetCell, _jamView);
			_jamView.model = _targetCell;
			_targetCell.hasJam = true;
		}
		if (_collectionModel != null)
		{
			// The grid is told the old row and column before the model's own fields are
			// overwritten.
			_gridView.MoveCollection(_collectionModel, _collectionModel.row, _collectionModel.col, row, col);
			_collectionModel.row = row;
			_collectionModel.col = col;
			_collectionModel.RefreshName();
			_targetCell.collectionModel = _collectionModel;
			if (_gridView.GetCollection(_collectionModel) != null)
			{
				_gridView.GetCollection(_collectionModel).transform.localPosition = new Vector3(_targetCell.pos.col, _targetCell.pos.row, ITEM_Z.mice_z);
			}
		}
		_targetCell.ResetCellReceiveModeOnStable();
		// The fake views are recycled and returned to the pool. No move keeps them after this
		// point.
		if (_fakeViewsTransform != null)
		{
			for (int i = 0; i < _fakeViewsTransform.Count; i++)
			{
				if (_fakeViewsTransform[i].gameObject != null)
				{
					ItemView itemView = _fakeViewsTransform[i].gameObject.GetComponent<ItemView>();
					if (itemView != null)
					{
						itemView.OnRecycled();
					}
				}
				ObjectPool.PoolDestroy(_fakeViewsTransform[i].gameObject);
			}
		}
		if (_targetCell.addition != null && _targetCell.addition.IsHoney)
		{
			LevelController.Current.currGridView.GetAddition(_targetCell.addition).UpdateView();
		}
	}

	private void CheckThenHandleFlyMob(Element flyMob)
	{
		flyMob.StopAnim();
	}

	private void AddFakeItem(Transform t, Transform holder)
	{
		t.name = "Fake_" + t.name;
		TransformUtil.AddChild(holder, t);
		_fakeViewsTransform.Add(t);
	}

	/// <summary>
	/// Each transform is first placed at the conveyors holder's world position to read that
	/// holder's local depth. It is then pushed 0.05 further in z, and its original x and y are
	/// restored.
	/// </summary>
	private void TemporarilyChangeZ(List<Transform> tList)
	{
		Transform conveyorsHolder = _gridView.GetHolder(GridHolderType.Conveyors);
		for (int i = 0; i < tList.Count; i++)
		{
			Transform t = tList[i];
			Vector3 pos = t.localPosition;
			t.position = conveyorsHolder.position;
			float newZ = (t.localPosition.z + 50f * 0.001f);
			t.localPosition = new Vector3(pos.x, pos.y, newZ);
		}
	}
}
