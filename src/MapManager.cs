/*
 * Builds and runs the hop map scene: a singleton component that loads the map's areas, characters
 * and objects, indexes them by id, and drives them every frame. LoadResouce is a coroutine that
 * spreads loading across frames and reports progress, and Init then places characters and enables
 * Update. Loaded objects are registered through LoadDataOfGameObject into the shared dictionaries
 * that Update, the click handler and the cutscene handlers read. Pause state is applied lazily:
 * SetPause and Block cutscene events mark a frame, and Update pushes pause or resume to objects,
 * animal areas and NPC managers once that frame has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuabeRex.Actions;
using QuabeRex.Utils;
using System;
using CinemaDirector;

using QuabeRex;


public class MapManager : MonoBehaviour
{
	//map中characters初始化之后通知其他Object的EventRegister的事件Key
	public const string ON_CHARACTOR_LOADED_EVENT = "On_Charactor_Loaded_Event";

	/// <summary>
	/// Each prefab here is instantiated under the map, and the last one that loads becomes the
	/// parent for character models.
	/// </summary>
	public static string[] defualtResouces = new string[] { "Assets/Art/AbResources/HopEnv/Charactors.prefab"};

	private GameObject _charactorsParentObj;
	public MapCharactorAnimatorOverridesController overrideAnimatorsController;
	public MapCamera.ViewSize viewSize = MapCamera.ViewSize.small;
	private MapCamera _mapCamera;
	/// <summary>
	/// The setter applies the current viewSize to each camera assigned, so set viewSize before
	/// assigning the camera.
	/// </summary>
	public MapCamera mapCamera
	{
		set
		{
			_mapCamera = value;
			_mapCamera.SetViewSize(viewSize);
		}
		get
		{
			return _mapCamera;
		}
	}

    public Transform defaultRotation;

	private MapAnimalArea _bonusLevelMapAnimalArea;
	/// <summary>
	/// Resolved lazily from MapConfig by the user's current map name, as a child path under this
	/// transform. Returns null and logs when there is no config entry or no child at that path.
	/// Only a found component is cached, so a miss is retried on the next read.
	/// </summary>
	public MapAnimalArea bonusLevelMapAnimalArea
	{
		get
		{
            if (_bonusLevelMapAnimalArea == null)
            {
                if (!MapConfig.Current.BonusLevelMapAnimalArea.ContainsKey(GameManager.Instance.User.CurrentMap.ToString()) ||
                    string.IsNullOrEmpty(MapConfig.Current.BonusLevelMapAnimalArea[GameManager.Instance.User.CurrentMap.ToString()])) {
                    MTDebug.LogError("当前地图对应的BonusLevelMapAnimalArea不存在，map : " + GameManager.Instance.User.CurrentMap.ToString());
                    return null;
                }
                string path = MapConfig.Current.BonusLevelMapAnimalArea[GameManager.Instance.User.CurrentMap.ToString()];
                var mapTf = transform.Find(path);
                if(mapTf != null){
                    _bonusLevelMapAnimalArea = mapTf.GetComponent<MapAnimalArea>();
                }
                else
                {
                    MTDebug.LogError("当前地图上找不到bonusAnimalPath ： " + path);
                }
            }
			return _bonusLevelMapAnimalArea;
		}
	}

	//Registed character id
	public string currControlCharactorId = "C1";
	public Dictionary<string, MapArea> mapArea = new Dictionary<string, MapArea>();
	public Dictionary<string, MapPoint> MapPoints = new Dictionary<string, MapPoint>();
	public Dictionary<string, MapObject> MapObjects = new Dictionary<string, MapObject>();
	public Dictionary<string, MapCharactorObject> Charactors = new Dictionary<string, MapCharactorObject>();
	public Dictionary<string, MapEnviromentObject> Environments = new Dictionary<string, MapEnviromentObject>();
	public Dictionary<string, MapIndicatorObject> Indicators = new Dictionary<string, MapIndicatorObject>();

    public MapCameraViewPoint visitMapCameraViewPoint;

	HashSet<MapAnimalArea> _mapAnimalAreas = new HashSet<MapAnimalArea>();

	List<MapPoint> _lockMapPoints = new List<MapPoint>();
	List<MapNPCManager> _mapNPCManagers = new List<MapNPCManager>();
	private static MapManager _instance =null;

	UserModel _user;
	public static MapManager Current
	{
		set { _instance = value;}
		get { return _instance; }
	}

	/// <summary>
	/// Setting a different user refreshes every view and the wishing tree. Reading before any set
	/// creates a user with UserModel.Create.
	/// </summary>
	public UserModel User
	{
		set
		{
			if (_user != value)
			{
				_user = value;

				UpdateViews();
				RefreshMapWishingTree();
			}
		}
		get
		{
			if (_user == null)
			{
				_user = UserModel.Create();
			}
			return _user;
		}
	}

	void RefreshMapWishingTree()
	{
		EventManager.ExecuteEvent("WishingTree_ReFrush_Event");
	}

	/// <summary>
	/// True when the map shows the game's own user rather than a visited one.
	/// </summary>
	public bool IsSelfMap()
	{
		return this.User == GameManager.Instance.User;
	}

	public float LoadResouceProgress{ get; private set; }

	//for CharactorIdel
	Dictionary<string, HashSet<MapPoint>> _charactorIdelPoints = new Dictionary<string, HashSet<MapPoint>>();
	/// <summary>
	/// Creates and stores an empty set on first request, so callers can add points to the returned
	/// set directly.
	/// </summary>
	public HashSet<MapPoint> GetIdelPoints(string charactorKey)
	{
		HashSet<MapPoint> idelPoints;
		if (!_charactorIdelPoints.TryGetValue(charactorKey, out idelPoints))
		{
			idelPoints = new HashSet<MapPoint>();
			_charactorIdelPoints.Add(charactorKey, idelPoints);
		}

		return idelPoints;
	}

	//get map objects in game
	public MapPoint GetPoint(string id)
	{
		MapPoint point = null;
		MapPoints.TryGetValue(id, out point);
		return point;
	}

	public MapCharactorObject GetMapCharactorObject(string id)
	{
		MapCharactorObject charactorObject = null;
		Charactors.TryGetValue(id, out charactorObject);
		return charactorObject;
	}

	public MapEnviromentObject GetMapEnviromentObject(string id)
	{
		MapEnviromentObject enviromentObject = null;
		Environments.TryGetValue(id, out enviromentObject);
		return enviromentObject;
	}

	//for next point
	public MapPoint NextPoints{ get; set; }
	public string NextCutsceneId{ get; set; }

	/// <summary>
	/// Replaces the whole locked set. Ids with no registered point are dropped. Update shuffles and
	/// triggers these points each frame.
	/// </summary>
	public void LockMapPoints(List<string> mapPointIds)
	{
		ResetLockMapPoints();
		for (int i = 0; i < mapPointIds.Count; i++)
		{
			MapPoint mapPoint = MapManager.Current.GetPoint(mapPointIds[i]);
			if (mapPoint != null)
			{
				_lockMapPoints.Add(mapPoint);
			}
		}
	}

	public void ResetLockMapPoints()
	{
		_lockMapPoints.Clear();
	}

	/// <summary>
	/// Coroutine that yields once more than 0.08 seconds of real time have passed since the last
	/// yield, so loading stays responsive. Progress runs from 0 to 0.4 over the areas and 0.4 to
	/// 0.98 over object skins, then ends at 1.01. The progress callback fires only at yield points
	/// and at the end.
	/// </summary>
	public IEnumerator LoadResouce(Action<float> processCallback = null, Action loadFinished = null)
	{
		int count = 0;
		int index = 0;
		LoadResouceProgress = 0;
		const float perFrameCostMax = 0.08f;
		float lastFrameTime = Time.realtimeSinceStartup;

		//加载 commonObjects
		for (int i = 0; i < defualtResouces.Length; i++)
		{
			GameObject prefab = AssetUtility.InstantiatePrefab(MapManager.defualtResouces[i], true, true);
			if(prefab != null) {
				prefab.name = prefab.name.Replace("(Clone)", string.Empty);
				transform.AddChild(prefab.transform, false);
				_charactorsParentObj = prefab;
			}
			// This first pass yields but does not report progress.
			if(Time.realtimeSinceStartup - lastFrameTime > perFrameCostMax) 
			{
				lastFrameTime = Time.realtimeSinceStartup;
				yield return null;
			}
		}

		//地块加载
		AreaConfig config = AreaConfig.Current;
		count = config.items.Count;
		foreach (var item in config.items) 
		{
            // Areas configured for other maps are skipped, but count still includes them.
            if(item.MapType != GameManager.Instance.User.CurrentMap.ToString())
            {
                continue;
            }

            MapArea areaItem = this.gameObject.AddComponent<MapArea>();
			areaItem.Init(item, this);
			mapArea.Add(item.id, areaItem);

			// Example with count 5 and index 2: after the area is set up, progress is (2 + 0.4) *
			// 0.4 / 5 = 0.192.
			LoadResouceProgress = (index + 0.4f) * 0.4f / count;
			if(Time.realtimeSinceStartup - lastFrameTime > perFrameCostMax) 
			{
				lastFrameTime = Time.realtimeSinceStartup;
				InvokeFloatCallback(processCallback, LoadResouceProgress);
				yield return null;
			}

			//charactors
			if (areaItem.IsUnlock)
			{
				var charactors = CharactorsNeedLoad();

				for(int i = 0; i < charactors.Count;  ++i)
				{
					//Charactors 中会添加，不需要返回
					LoadCharactorModel(charactors[i]);
					LoadResouceProgress = (index + i * 0.5f / charactors.Count + 0.4f) * 0.4f / count;

					if(Time.realtimeSinceStartup - lastFrameTime > perFrameCostMax) 
					{
						lastFrameTime = Time.realtimeSinceStartup;
						InvokeFloatCallback(processCallback, LoadResouceProgress);
						yield return null;
					}
				}
			}


			areaItem.LoadData();
			// Index advances here, so with count 5 the third area ends at 3 * 0.4 / 5 = 0.24.
			LoadResouceProgress = (++index) * 0.4f / count;

			if(Time.realtimeSinceStartup - lastFrameTime > perFrameCostMax) 
			{
				lastFrameTime = Time.realtimeSinceStartup;
				InvokeFloatCallback(processCallback, LoadResouceProgress);
				yield return null;
			}
		}

		// The second phase recovers the skin of every registered object. With no objects, the loop
		// body never runs, so there is no division by zero.
		count = MapObjects.Count;
		index = 0;
		var objectEnum = MapObjects.GetEnumerator();
		while(objectEnum.MoveNext())
		{
			objectEnum.Current.Value.RecoverSkin();
			index++;
			LoadResouceProgress = index * 0.58f / count + 0.4f;
			if(Time.realtimeSinceStartup - lastFrameTime > perFrameCostMax) 
			{
				lastFrameTime = Time.realtimeSinceStartup;
				InvokeFloatCallback(processCallback, LoadResouceProgress);
				yield return null;
			}
		}

		yield return null;

		LoadResouceProgress = 1.01f;
		InvokeFloatCallback(processCallback, LoadResouceProgress);

		if(loadFinished != null)
		{
			loadFinished();
		}
	}

    void InvokeFloatCallback(Action<float> floatCallback, float floatValue)
    {
        if (floatCallback != null)
            floatCallback(floatValue);
    }

    /// <summary>
    /// Loads every character that CharactorsNeedLoad reports, and ignores the returned objects.
    /// </summary>
    public void LoadUnlockCharactors()
	{
		var charactors = CharactorsNeedLoad();
		for(int i = 0; i < charactors.Count;  ++i)
		{
			LoadCharactorModel(charactors[i]);
		}
	}

	/// <summary>
	/// Returns null when the key is not in CharactorConfig, is already in Charactors, or its asset
	/// bundle has missing assets. Expects LoadResouce to have created _charactorsParentObj. The
	/// model is named after the key and placed at the parent's origin.
	/// </summary>
	public GameObject LoadCharactorModel(string charactorKey)
	{
		if(!CharactorConfig.Current.ContainsId(charactorKey) || Charactors.ContainsKey(charactorKey))
		{
			return null;
		}
		var modelAssetPath = string.Format("Assets/Art/AbResources/HopEnv/Charactors/{0}.prefab", charactorKey);
		if(AssetBundleManager.Instance.HasMissingAssets(false, modelAssetPath))
		{
			return null;
		}
		GameObject modelGO = AssetUtility.InstantiatePrefab(modelAssetPath, true, true);
		if (modelGO != null) 
		{
			modelGO.name = charactorKey;
			_charactorsParentObj.transform.AddChild(modelGO.transform, false);
			modelGO.transform.localPosition = Vector3.zero;

			CharactorLoaded(modelGO);
		}
		return modelGO;
	}

	/// <summary>
	/// Turns the NavMeshAgent off, registers the object's map components, then raises
	/// ON_CHARACTOR_LOADED_EVENT with the object.
	/// </summary>
	void CharactorLoaded(GameObject charactor)
	{
		charactor.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;

		LoadDataOfGameObject(charactor, false);
		EventManager.ExecuteEvent(ON_CHARACTOR_LOADED_EVENT, charactor);
	}

	/// <summary>
	/// Finishing a task may unlock points, so their characters are loaded here.
	/// </summary>
	void OnTaskFinished(string task)
	{
		LoadUnlockCharactors();
	}

	/// <summary>
	/// Only objects carrying a MapCharactorObject are registered.
	/// </summary>
	void TransformItemLoadGO(GameObject itemGO)
	{
		if(itemGO.GetComponent<MapCharactorObject>() != null)
		{
			CharactorLoaded(itemGO);
		}
	}

	/// <summary>
	/// Collects character ids listed by unlocked points that are not yet in Charactors. It returns
	/// an empty list when the user's CurrUser flag is false. An id may appear more than once when
	/// several points list it.
	/// </summary>
	List<string> CharactorsNeedLoad()
	{
		var res = new List<string>();
		if (!User.CurrUser) {
			return res;
		}
		var pointEnum = MapPoints.GetEnumerator();
		while(pointEnum.MoveNext())
		{
			if(pointEnum.Current.Value.IsUnlock())
			{
				string[] charactors = pointEnum.Current.Value.charactorIds;
				for(int i = 0; i < charactors.Length; ++i)
				{
					if(!Charactors.ContainsKey(charactors[i]))
					{
						res.Add(charactors[i]);
					}
				}
			}
		}

		return res;
	}

	/// <summary>
	/// Returns false after showing a download box or triggering a reload when an area or an
	/// unlocked character still needs assets. The named visit-home tutorial bypasses every check.
	/// </summary>
	public bool AreaResouceIsOK()
	{
		if (TutorialManager.Current != null && TutorialManager.Current.Tutorial != null && TutorialManager.Current.Tutorial.gameObject.name == "27.VisitHomeTutorial") {
				return true;
		}
		for(int i = AreaConfig.Current.items.Count - 1; i > -1 ;--i)
		{
			//Check area Resource
			var item = AreaConfig.Current.items[i];
			// An area not yet loaded only blocks when it is active for this user and has missing
			// unlock assets.
			if(!mapArea.ContainsKey(item.id))
			{
				if(item.IsActive(User) && item.HasUnlockMissingAsset())
				{
					PopupPanelManager.Current.ShowResourcesDownloadBox();
					return false;
				}
			}
			else if(mapArea[item.id].IsActive && !mapArea[item.id].IsUnlock)
			{
				if (!AreaResourceIsDownloaded()) {
					PopupPanelManager.Current.ShowResourcesDownloadBox();
				} else {
					GameManager.Instance.ReloadingMapSceneWithAlert ();
				}
				return  false;
			}
		}

		//Check Character Resource
		if (User != null) {
			var characterInfo = User.GetDataModel<CharacterInfoUserModel> ();
			var unlockedCharacters = characterInfo.unlockedCharacters;
			var enumer = unlockedCharacters.GetEnumerator ();
			while (enumer.MoveNext ()) {
				// Each unlocked character maps to a bundle named after its lowercased key plus
				// ".ab". Bundles with no asset info are skipped.
				var returnKey = enumer.Current.Key.ToLower ();
				var assetBundlePath = returnKey + ".ab";
				if (!AssetBundleManager.Instance.HasAssetInfo (true, assetBundlePath)) {
				} else if (AssetBundleManager.Instance.HasMissingAssets (true, assetBundlePath)) {
					PopupPanelManager.Current.ShowResourcesDownloadBox ();
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// True unless some loaded, active but locked area still has missing unlock assets. Areas not
	/// loaded on this map are ignored.
	/// </summary>
	public bool AreaResourceIsDownloaded()
	{
		for(int i = AreaConfig.Current.items.Count - 1; i > -1 ;--i)
		{
			//Check area Resource
			var item = AreaConfig.Current.items[i];
			if(!mapArea.ContainsKey(item.id))
			{
				continue;
			}
			else if(mapArea[item.id].IsActive && !mapArea[item.id].IsUnlock)
			{
				if(item.HasUnlockMissingAsset())
				{
					return false;
				}
			}
		}
		return true;
	}

	#region mono

	/// <summary>
	/// A second instance logs, destroys its own GameObject and returns before registering any
	/// events.
	/// </summary>
	void Awake()
	{
		if(Current != null && Current != this)
		{
			MTDebug.LogError("[MapManager] Awake Curr has exist!");
			Destroy(gameObject);
			return ;
		}

		Current = this;

		EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStarted);
		EventManager.RegisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
		EventManager.RegisterEvent<HashSet<string>>(MapObjectConfig.ITEMS_SPECIAL_ACTIVCE_COUNT_CHANGE, OnItemsSpecialActiveCountChange);
        EventManager.RegisterEvent<string>(TaskInfo.FinishTaskEvent, OnTaskFinished);
		EventManager.RegisterEvent<GameObject>(TransformItem.TransformItemLoadedGO, TransformItemLoadGO);

	}

	/// <summary>
	/// Removes the same five handlers that Awake registers.
	/// </summary>
	void OnDestroy()
	{
		EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneStartEvent, OnCutsceneStarted);
		EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
		EventManager.UnregisterEvent<HashSet<string>>(MapObjectConfig.ITEMS_SPECIAL_ACTIVCE_COUNT_CHANGE, OnItemsSpecialActiveCountChange);
		EventManager.UnregisterEvent<string>(TaskInfo.FinishTaskEvent, OnTaskFinished);
		EventManager.UnregisterEvent<GameObject>(TransformItem.TransformItemLoadedGO, TransformItemLoadGO);
	}

	#region update
	/// <summary>
	/// Click tracking for ClickObject: the current object id, its click count and a countdown after
	/// which the count resets.
	/// </summary>
	int _clickObjectCount;
	float _clickObjectCooldown = -1;
	string _clickObjectId = string.Empty;
	string _clickCutSceneId = string.Empty;
	bool _pause;
	/// <summary>
	/// Frame on which pause state was last requested, or -1 when nothing is pending.
	/// </summary>
	int _pauseDirtyFrameCount = -1;
	List<ClickFeedbackItem> _clickFeedbackItems = new List<ClickFeedbackItem>();
	bool _init;

	/// <summary>
	/// Does nothing until Init has run. Active MapObjects step every frame, even while paused. The
	/// logic after the pause check runs only when not paused and no Block cutscene is playing.
	/// </summary>
	void Update()
	{
		if(!_init)
		{
			return;
		}

		//fix edior no callback bug
		if(_pauseDirtyFrameCount > 0
			&& Time.frameCount > _pauseDirtyFrameCount
			&& !CutsceneManager.Current.Has(CutsceneStartType.Block))
		{
			UpdateObjectsPauseOrResume(_pause);
		}

		var objectEnum = MapObjects.GetEnumerator();
		while(objectEnum.MoveNext())
		{
			if(objectEnum.Current.Value.gameObject.activeSelf)
			{
				objectEnum.Current.Value.Step();
			}
		}

		if(_pause || CutsceneManager.Current.Has(CutsceneStartType.Block))
		{
			return;
		}

		if(_clickObjectCooldown > 0)
		{
			_clickObjectCooldown -= Time.deltaTime;
			// The countdown starts on the first click of an object and is not extended by repeat
			// clicks. After 3 seconds the next click counts from 1 again.
			if(_clickObjectCooldown <= 0)
			{
				ResetClickInfo();
			}
		}

		// The queued cutscene is cleared even when FeedbackConfig refuses to play it.
		if(!string.IsNullOrEmpty(NextCutsceneId))
		{
			if(FeedbackConfig.Current.CanPlayFeedback())
			{
				CutsceneManager.Current.Play(NextCutsceneId, CutsceneStartType.MapNext, false, false);
			}
			NextCutsceneId = string.Empty;
		}

		// A queued next point takes priority: it clears the locked points before it triggers.
		if(NextPoints != null && NextPoints.CanAction())
		{
			ResetLockMapPoints();
			NextPoints.TriggerAction(true);
			NextPoints = null;
		}


		// Shuffling each frame means that locked points ready at the same moment trigger in a
		// random order.
		MTExtension.RandomShuffle(_lockMapPoints);
		for (int lockIndex = 0; lockIndex < _lockMapPoints.Count; lockIndex++)
		{
			MapPoint lockPoint = _lockMapPoints[lockIndex];

			if(!lockPoint.IsAction() && lockPoint.CanAction())
			{
				lockPoint.TriggerAction();
			}
		}

		var pointEnum = MapPoints.GetEnumerator();
		while(pointEnum.MoveNext())
		{
			if(pointEnum.Current.Value.IsActive())
			{
				pointEnum.Current.Value.Step();
			}
		}

		var charactorEnum = Charactors.GetEnumerator();
		while(charactorEnum.MoveNext())
		{
			// Characters in a free status are moved on to another map point.
			if(charactorEnum.Current.Value.IsFreeStatus(true))
			{
				charactorEnum.Current.Value.ChangeMapPoint();
			}
		}
	}
	#endregion

	#endregion

	/// <summary>
	/// Indexes every MapObject, indicator, point and animal area under go. Characters and
	/// environments are also stored in their own dictionaries. A duplicate object or indicator id
	/// is logged and skipped, and the first one stays. Each call ends by loading characters that
	/// newly unlocked points require.
	/// </summary>
	public void LoadDataOfGameObject(GameObject go, bool loadUnlockCharactors = true)
	{
		var objects = go.GetComponentsInChildren<MapObject>();
		foreach (MapObject obj in objects) 
		{
			if(MapObjects.ContainsKey(obj.id))
			{
				MTDebug.LogError("[MapManager]LoadDataOfGameObject: more than one MapObject = " + obj.id + ", go.name = " + go.name);
				continue;
			}

			MapObjects.Add(obj.id, obj);

			var charactor = obj as MapCharactorObject;
			if(charactor != null)
			{
				Charactors.Add(obj.id, charactor);
			}

			var environment = obj as MapEnviromentObject;
			if(environment != null)
			{
				Environments.Add(obj.id, environment);
			}
		}

		var indicatorObjects = go.GetComponentsInChildren<MapIndicatorObject>();
		foreach (MapIndicatorObject obj in indicatorObjects) 
		{
			if(Indicators.ContainsKey(obj.id))
			{
				MTDebug.LogError("[MapManager]LoadDataOfGameObject: more than one indicatorObject = " + obj.id + ", go.name = " + go.name);
				continue;
			}
			
			Indicators.Add(obj.id, obj);

			obj.Reset();
		}

		var points = go.GetComponentsInChildren<MapPoint>();
		foreach (MapPoint point in points) 
		{
			// Points without config data are logged and never registered. Duplicate point ids are
			// skipped without a log.
			if(point.MapPointItem == null)
			{
				MTDebug.LogError(" [MapManager]LoadDataOfGameObject: point.MapPointItem == null, id =  " + point.id + ", go.name = " + go.name);
				continue;
			}

			if(MapPoints.ContainsKey(point.id))
			{
				continue;
			}

			MapPoints.Add(point.id, point);

			// Reset runs before AddIdelPoints so the point's state is fresh when it adds itself to
			// the idle sets.
			point.Reset();

			point.AddIdelPoints(this);
		}

		//mapAnimalArea
        MapAnimalArea[] mapAnimalAreas = go.GetComponentsInChildren<MapAnimalArea>();
        for (int i = 0; i < mapAnimalAreas.Length; i++)
		{
            if (!_mapAnimalAreas.Contains(mapAnimalAreas[i]))
            {
                _mapAnimalAreas.Add(mapAnimalAreas[i]);
            }

		}

		LoadUnlockCharactors();
    }

    #region 功能
    /// <summary>
    /// Runs once. It refreshes views, requests visit info, places characters and collects NPC
    /// managers, then points the camera at C1 or, without C1, at the visit view point. Setting
    /// _init last lets Update and the pause logic start.
    /// </summary>
    public void Init()
	{
		if(_init)
		{
			return;
		}

		UpdateViews();

		RefreshMapWishingTree();

		GameServerHelper.Instance.GetVisitInfo();

		InitCharactorPositions();
		InitMapNPCManager();
        
        if(Charactors.ContainsKey("C1"))
        {
            mapCamera.ViewTarget(Charactors["C1"].transform);
        }
        else if(visitMapCameraViewPoint != null)
        {
            mapCamera.ViewViewPoint(visitMapCameraViewPoint);
        }

		OrderActionManager.RegisterAction(new OrderActionBuildingCutscene());
		OrderActionManager.RegisterAction(new OrderActionBonusLevel());
		OrderActionManager.RegisterAction(new OrderActionValentineDailyAward());

		_init = true;
	}

	//当某动物上的表情没有恢复时，强制恢复默认的
	public void RecoverCharactorDefaultSkin(string charactorKey)
	{
		if(Charactors.ContainsKey(charactorKey))
		{
			Charactors[charactorKey].SetSkin(0);
		}
	}

	/// <summary>
	/// Places characters on active type-0 points, taking point groups from highest order to lowest.
	/// Within a group the scan starts at a random index and wraps around. For example, with four
	/// points and index 2, it visits 2, 3, 0, 1. Each point offers itself to the remaining
	/// characters in turn, and a character is removed once InitCharactors accepts it.
	/// </summary>
	void InitCharactorPositions()
	{
		if(Charactors.Count == 0)
		{
			return;
		}

		List<int> orders = new List<int>();
		Dictionary<int, List<MapPoint>> pointDict = new Dictionary<int, List<MapPoint>>();
		List<MapCharactorObject> charactorList = new List<MapCharactorObject>(Charactors.Count);
		foreach(var item in Charactors)
		{
			charactorList.Add(item.Value);
		}

		foreach (var item in MapPoints) 
		{
			if(item.Value.MapPointItem.type == 0 && item.Value.IsActive())
			{
				if(!pointDict.ContainsKey(item.Value.MapPointItem.order))
				{
                    orders.Add(item.Value.MapPointItem.order);
					pointDict.Add(item.Value.MapPointItem.order, new List<MapPoint>());
				}
				pointDict[item.Value.MapPointItem.order].Add(item.Value);
			}
		}
		orders.Sort();
		for(int i = orders.Count - 1;i >-1;--i)
		{

			int randomIndex = UnityEngine.Random.Range(0, pointDict[orders[i]].Count);
			for(int j = randomIndex ; j < pointDict[orders[i]].Count; ++j)
			{
				for(int k = 0; k < charactorList.Count; ++k)
				{
					if(pointDict[orders[i]][j].InitCharactors(charactorList[k]))
					{
						charactorList.RemoveAt(k);
						break;
					}
				}
			}
			for(int j = 0 ; j < randomIndex; ++j)
			{
				if(charactorList.Count == 0)
				{
					break;
				}
				for(int k = 0; k < charactorList.Count; ++k)
				{
					if(pointDict[orders[i]][j].InitCharactors(charactorList[k]))
					{
						charactorList.RemoveAt(k);
						break;
					}
				}
			}
		}

	}

	#region buildingCutscene
    /// <summary>
    /// Plays the start-build cutscene of each Build-status task whose area is unlocked, skipping
    /// any id already recorded as played. Returns the last cutscene that started, or null.
    /// </summary>
    public Cutscene ReplayBuildingCutscene(bool ignoreCam = false)
    {
        Cutscene res = null;
        var list = User.GetTasks(TaskStatus.Build);
        for (int i = 0; i < list.Count; i++)
        {
            TaskItem item = TaskConfig.Current.GetItem(list[i]);
            if (item != null && mapArea.ContainsKey(item.areaId) && mapArea[item.areaId].IsUnlock)
            {
                if (_hasPlayedBuildCutscenes.Contains(item.sBuildCutsceneId))
                {
                    continue;
                }
                var cutscene = CutsceneManager.Current.Play(item.GetStartBuildCutsceneIdPath(), CutsceneStartType.Task, false, ignoreCam);
                if (cutscene != null)
                {
                    cutscene.Replay();
                    res = cutscene;
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Filled with cutscene names when Block cutscenes start.
    /// </summary>
    List<string> _hasPlayedBuildCutscenes = new List<string>();
    #endregion

    #endregion

    #region DEBUG 设置物体位置
    public void SetObjectName(string key)
	{
		PopupPanelManager.Current.ShowInputNameBox (key, null);
    }
	#endregion

	#region pause

	/// <summary>
	/// Ids of characters in the running Block cutscene, which keep playing when the map pauses.
	/// </summary>
	HashSet<string> _pasusExceptKeys = new HashSet<string>();

	/// <summary>
	/// Only records the request. Update applies it on a later frame.
	/// </summary>
	public void SetPause(bool value)
	{
		_pause = value;

		_pauseDirtyFrameCount = Time.frameCount;

	}

	public bool IsPause()
	{
		return _pause;
	}

	/// <summary>
	/// Skips any running Feedback cutscene, then pauses or resumes every object not in the
	/// exception set, plus animal areas and NPC managers. It clears the pending frame marker so
	/// Update does not repeat the work.
	/// </summary>
	void UpdateObjectsPauseOrResume(bool value)
	{
		if(!_init)
		{
			return;
		}

		if(CutsceneManager.Current.Has(CutsceneStartType.Feedback))
		{
			CutsceneManager.Current.Get(CutsceneStartType.Feedback).Skip();
		}

		_pauseDirtyFrameCount = -1;

		var objectEnum = MapObjects.GetEnumerator();
		while(objectEnum.MoveNext())
		{
			if(!_pasusExceptKeys.Contains(objectEnum.Current.Key))
			{
				objectEnum.Current.Value.PauseOrResume(value);
			}
		}

        if(_mapAnimalAreas != null){
            foreach (MapAnimalArea item in _mapAnimalAreas)
            {
                item.PauseOrResume(value);
            }
        }
        else {
            MTDebug.LogError("The _mapAnimalArea is null ! ");
        }
            
	

		if(_mapNPCManagers != null)
		{
			for(int i = 0; i < _mapNPCManagers.Count; ++i)
			{
				_mapNPCManagers[i].PauseOrResume(value);
			}
		}
	}
	#endregion

	/// <summary>
	/// Reloads each area's resources and recovers object skins, leaving character skins alone when
	/// ignoreCharactors is true, then updates the active state of animal areas.
	/// </summary>
	public void UpdateViews(bool ignoreCharactors = false)
	{

		foreach(var item in mapArea)
		{
			item.Value.LoadResource(true);
		}

		var objectEnum = MapObjects.GetEnumerator();
		while(objectEnum.MoveNext())
		{
			if(ignoreCharactors)
			{
				if(!(objectEnum.Current.Value is MapCharactorObject))
				{
					objectEnum.Current.Value.RecoverSkin();
				}
			}
			else
			{
				objectEnum.Current.Value.RecoverSkin();
			}
		}

        foreach (MapAnimalArea item in _mapAnimalAreas)
		{
			if(item != null)
			{
				item.UpdateActive();
			}
		}
	}

	#region cutscene
	/// <summary>
	/// A Block cutscene clears click state, the queued point and locked points, and exempts its
	/// characters from pause while resetting their animation. A Feedback cutscene pauses only its
	/// own characters. Other cutscenes become the character's current cutscene.
	/// </summary>
	public void OnCutsceneStarted(Cutscene cutscene, CutsceneStartType startType)
	{
		bool cutsceneBlockType = EnumerationExtensions.Has(CutsceneStartType.Block, startType);
		bool cutsceneFeedbackType = CutsceneStartType.Feedback == startType;


		if(cutsceneBlockType)
		{

			ResetClickInfo();
			NextPoints = null;
			ResetLockMapPoints();

			if(!_hasPlayedBuildCutscenes.Contains(cutscene.name))
			{
				_hasPlayedBuildCutscenes.Add(cutscene.name);
			}
		}

		var charactors = cutscene.CharacterTrackGroups;
		for(int i = 0; i < charactors.Length; ++i)
		{
			var charactor = charactors[i].Actor.GetComponent<MapCharactorObject>();
			if(charactor == null)
			{
				MTDebug.LogError("[MapManager]OnCutsceneStarted: cutscene = " + cutscene + ", charactors [i].actor" + charactors[i].Actor);
				continue;
			}

			if(cutsceneBlockType)
			{
				_pasusExceptKeys.Add(charactor.id);

				charactor.ResetAnim();
			}
			else
			{
				if(cutsceneFeedbackType)
				{
					charactor.PauseOrResume(true, false);
				}
				else
				{
					if(cutscene.ResetCharactorAnim)
					{
						charactor.ResetAnim();
					}
					
					charactor.SetCurrCutscene(cutscene);
				}
			}
		}

		// Pause is reapplied at once so the rest of the map freezes while the exempted characters
		// play.
		if(cutsceneBlockType)
		{
			UpdateObjectsPauseOrResume(_pause);
		}
	}

	/// <summary>
	/// After a Block cutscene, the exemptions clear and pause is re-applied on the next frame
	/// through Update. Otherwise, feedback characters resume, and a character drops this cutscene
	/// only if it is still its current one.
	/// </summary>
	public void OnCutsceneFinished(Cutscene cutscene, CutsceneStartType startType)
	{
		if(cutscene.ResetMapCameraOrthographicByMoveAction)
		{
			mapCamera.SetOrthographicSizeToDefaultByMoveToAction();
		}

		bool cutsceneBlockType = EnumerationExtensions.Has(CutsceneStartType.Block, startType);
		bool cutsceneFeedbackType = CutsceneStartType.Feedback == startType;

		if(cutsceneBlockType)
		{
			_pasusExceptKeys.Clear();
			_pauseDirtyFrameCount = Time.frameCount;
		}
		else
		{
			var charactors = cutscene.CharacterTrackGroups;
			for(int i = 0; i < charactors.Length; ++i)
			{
				var charactor = charactors[i].Actor.GetComponent<MapCharactorObject>();
				if(charactor != null)
				{
					if(cutsceneFeedbackType)
					{
						charactor.PauseOrResume(false, false);
					}
					else if(charactor.CurrCutscene == cutscene)
					{
						charactor.SetCurrCutscene(null);
					}
				}
			}
		}

		// The follow-up cutscene id is stored here and played by Update when feedback is allowed.
		NextCutsceneId = FeedbackConfig.Current.GetCutsceneFinishMapCutsceneId(cutscene.gameObject.name);

	}
	#endregion

	/// <summary>
	/// Only keys registered in MapObjects refresh their skin. Other keys are ignored.
	/// </summary>
	public void OnItemsSpecialActiveCountChange(HashSet<string> changeItemKeys)
	{
		MapObject mapObject = null;
		foreach(string key in changeItemKeys)
		{
			if(MapObjects.TryGetValue(key, out mapObject))
			{
				mapObject.RecoverSkin();
			}
		}
	}

	#region input 操作
	/// <summary>
	/// Hits a duck when that activity is running. In cheat-move mode, the first ray hit tagged
	/// EnvCollider gets a half-size sphere marker that removes itself after one second, and the
	/// controlled character walks to it.
	/// </summary>
	public void ShootingMap(Vector3 pos)
	{
		if (!CutsceneManager.Current.Has(CutsceneStartType.Block) && FindDucksActivityMapDucksManager.instance != null)
		{
			FindDucksActivityMapDucksManager.instance.HitDuck(pos);
		}

		if(CheatPanel.cheatMove && !CutsceneManager.Current.Has(CutsceneStartType.Block) && Charactors.Count > 0)
		{
			Ray ray = Camera.main.ScreenPointToRay (pos);
			var hits = Physics.RaycastAll(ray,500);
			foreach (RaycastHit hit in hits)
			{
				if(hit.collider.gameObject.tag == "EnvCollider")
				{
					MapCharactorObject charactor = Charactors[currControlCharactorId];
					if(charactor != null)
					{
						GameObject point = GameObject.CreatePrimitive(PrimitiveType.Sphere);
						point.RunActions(new MTDelayTime(1.0f), new MTRemoveSelf());
						point.transform.position = hit.point;
						point.transform.localScale = Vector3.one * 0.5f;
						charactor.MoveTo(point.transform);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Casts down from height 50 for 100 units on the EnvCollider layer, so it covers heights from
	/// 50 to -50. Returns the source unchanged when nothing is hit.
	/// </summary>
	public Vector3 GetEnvColliderVector(Vector3 source)
	{
		RaycastHit hit;
		if(Physics.Raycast(new Vector3(source.x, 50, source.z), Vector3.down , out hit, 100, LayerMask.GetMask("EnvCollider")))
		{
			return hit.point;
		}
		MTDebug.LogError("[MapManager]GetEnvColliderVector not found pos, source = " + source);
		return source;
	}

	//person animation touch callback
	public void ClickObject(string obj)
	{
		if(_pause || CutsceneManager.Current.Has(CutsceneStartType.Block))
		{
			return;
		}

		EventManager.ExecuteEvent("MAP_OBJECT_ON_CLICK", obj);
		if(_clickObjectId.CompareTo(obj) != 0)
		{
			ResetClickInfo();
			_clickObjectId = obj;
			_clickObjectCooldown = 3;
		}

		_clickObjectCount++;
		ClickFeedbackConfig.Current.GetItems(ref _clickFeedbackItems, _clickObjectId, _clickObjectCount, User);
		if(_clickFeedbackItems.Count > 0)
		{

            MapCharactorObject charactor = null;
			if(Charactors.TryGetValue(obj, out charactor))
			{
				int itemIndex = -1;

                // The first non-mutex item whose actions the character is already playing wins at
                // once. Otherwise the first mutex item whose actions are not playing is used.
                for (int i = 0; i < _clickFeedbackItems.Count; i++)
                {
                    if (!_clickFeedbackItems[i].mutex && charactor.IsAnim(_clickFeedbackItems[i].actions))
                    {
                        itemIndex = i;
                        break;
                    }
                    if (itemIndex == -1 &&  _clickFeedbackItems[i].mutex && !charactor.IsAnim(_clickFeedbackItems[i].actions))
                        itemIndex = i;
				}

				if (itemIndex != -1) 
				{
 					CutsceneManager.Current.Play(_clickFeedbackItems[itemIndex].RandomCutsceneId(), CutsceneStartType.Feedback, false, false);
				}
				
			}
			else
			{
				// Non-character objects always play the first matching item.
				CutsceneManager.Current.Play(_clickFeedbackItems[0].RandomCutsceneId(), CutsceneStartType.Feedback, false, false);
			}
		}
	}

	void ResetClickInfo()
	{
		_clickObjectId = string.Empty;
		_clickObjectCount = 0;
		_clickObjectCooldown = -1;
	}


	#endregion

	/// <summary>
	/// Rebuilds the list from every MapNPCManager under this object, so managers added later are
	/// only picked up by another call.
	/// </summary>
	void InitMapNPCManager()
	{
		if(_mapNPCManagers == null)
		{
			_mapNPCManagers = new List<MapNPCManager>();
		}
		_mapNPCManagers.Clear();

		MapNPCManager[] mapNPCManagers = GetComponentsInChildren<MapNPCManager>();
		for(int i = 0; i < mapNPCManagers.Length; i++)
		{
			_mapNPCManagers.Add(mapNPCManagers[i]);
		}
	}
}
