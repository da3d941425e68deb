/*
 * Shows one map area either as an unlocked view or as a lock view. The unlocked view is used while
 * the area is active or is an entrance, and its front assets are present. Before instantiating
 * that view, it reuses a cached object stored under the area's unlock path. Init stores the item
 * and manager and does the first load. A later LoadResource call can upgrade a lock view to the
 * unlocked view, which destroys the lock view. CashGameObject returns the unlocked view to the
 * game manager's cache, or tears down the lock view.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;

public class MapArea : MonoBehaviour
{
	private AreaItem _item;
	private GameObject _lockView;
	private UIRotateLoading _lockUIRotateLoading;
	private GameObject _unlockView;
	private MapManager _mapManager;

	public GameObject UnLockView{
		get
		{
			return _unlockView;
		}
	}

	public void Init(AreaItem item, MapManager mapManager)
	{
		_item = item;
		_mapManager = mapManager;

		LoadResource(false);
	}

	public void CashGameObject(){
		if (IsUnlock) {
			GameManager.Instance.AddCashObject (_item.UnlockResourcePath (), _unlockView);
		} else {
			RemoveLockView ();
		}
	}

	public bool IsActive {
		get{
			return _item.IsActive (_mapManager.User);
		}
	}

	public bool IsUnlock{
		get{
			// Unlocked means only that the unlocked view object exists, not anything stored on the
			// item.
			return _unlockView != null;
		}
	}

	public int Order{
		get{
			return _item.order;
		}
	}

	public void LoadResource(bool loadData){

		// Once the view exists, later calls return here, so loadData only takes effect on the call
		// that creates the view.
		if (_unlockView != null) {
			return;
		}

		if (IsActive || AreaConfig.Current.IsEntrance(_item))
		{
			if (!AreaConfig.Current.IsFrontAssetsMissing(_item))
			{
				var path = _item.UnlockResourcePath();
				//cashed
				_unlockView = GameManager.Instance.GetCashObject(path);

				if (_unlockView == null && !_item.HasUnlockMissingAsset())
				{
					_unlockView = AssetUtility.InstantiatePrefab(path, true, true, true);
				}

				if (_unlockView != null) {
					_unlockView.name = _item.UnlockResourceName ();
					_mapManager.transform.AddChild (_unlockView.transform, false);
				}
			}
		}

		if (_unlockView == null)
		{
			if (_lockView == null) {
				_lockView = AssetUtility.InstantiatePrefab (_item.LockResourcePath (), true, true, true);
				_lockView.name = _item.LockResourceName ();
				_lockUIRotateLoading = _lockView.GetComponentInChildren<UIRotateLoading> ();
				if (null != _lockUIRotateLoading) {
					_lockUIRotateLoading.InitAreaItem (_item);
				}
				_mapManager.transform.AddChild (_lockView.transform, false);
			}
		}else{
			RemoveLockView ();
			if(loadData){
				LoadData();
			}
		}

		if(_lockUIRotateLoading!=null){
			_lockUIRotateLoading.gameObject.SetActive(IsActive);
			// Outside Facebook-friend visits, the loader stays hidden when the shown user is not
			// the current user.
			if(HopEnvController.Current.VisitFriendType != VisitFriendType.FacebookFriend && !MapManager.Current.User.CurrUser)
			{
				_lockUIRotateLoading.gameObject.SetActive(false);
			}
			_lockUIRotateLoading.UpdateView ();
		}
	}

	public void LoadData(){
		if (!IsUnlock) {
			return;
		}
		_mapManager.LoadDataOfGameObject (_unlockView, true);

	}

	private void RemoveLockView(){
		if (_lockView != null) {
			_lockView.SetActive(false);
			Destroy(_lockView);
			// Also unloads the bundle assets tagged with the lock path, so a later lock view loads
			// them again.
			MTSingleton<AssetBundleManager>.Instance.UnloadAssetsByTag(_item.LockResourcePath(), false);
			_lockView = null;
			_lockUIRotateLoading = null;
		}
	}
}
