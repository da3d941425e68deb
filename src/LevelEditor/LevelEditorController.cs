/*
 * Drives a Unity level editor: it owns shared static editor state, opens, creates, copies and
 * saves levels and seeds in a local level database, and syncs them with a server through
 * coroutines. Each level keeps a metadata dictionary whose "last*" fields record the state last
 * agreed with the server and whose "curr*" fields record the local state. Pull, push and reset
 * compare those two sets to detect local changes and conflicts, and they ask the user through
 * alert panels. Long operations run as coroutines that poll a `holdon` flag every frame while a
 * dialog is open. The controller also fits the board background and the grid area to the camera,
 * and recomputes them when the screen size changes.
 */
using System.Text;
using System.IO;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;
using QuabeRex.Utils;

namespace LevelEditor
{
	/// <summary>
	/// MonoBehaviour for the editor scene; the static members below persist across instances, while
	/// the instance members hold scene objects and screen geometry.
	/// </summary>
	public class LevelEditorController : MonoBehaviour
	{
		/// <summary>
		/// Margins around the grid area, in canvas reference-resolution units; InitGridRect scales
		/// them into camera units with the CanvasScaler's reference scale.
		/// </summary>
		private const int GRID_RECT_LEFT = 40;
		private const int GRID_RECT_RIGHT = 84;
		private const int GRID_RECT_TOP = 40;
		private const int GRID_RECT_BOTTOM = 53;

		/// <summary>
		/// Template for a brand-new level: 20 moves, one target, and one seed holding a single
		/// 9-row by 12-column grid (108 cells) of element type 1. The final twelve cells also carry
		/// direction 2 and generatorId 1, which ties them to the single item generator with
		/// generatorID 1. That generator draws six colors at equal weight 1000 each. DoNewLevel
		/// deserializes it and then overwrites the id.
		/// </summary>
		private const string DEFAULT_LEVEL_DATA = @"{
		    ""id"": 0,
		    ""moves"": 20,
		    ""targets"": [
		        {""type"": 3, ""subType"": 1, ""color"": 1, ""num"": 20}
		    ],
		    ""seeds"": [
		        {
		            ""id"": 0,
		            ""grids"": [
		                {
		                    ""id"": 1,
		                    ""startRow"": 0,
		                    ""startCol"": 0,
		                    ""rowSpan"": 9,
		                    ""colSpan"": 12,
		                    ""cells"": [
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}}, {""element"": {""type"": 1}},
								{""element"": {""type"": 1}},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1},
								{""element"": {""type"": 1}, ""direction"": 2, ""generatorId"": 1}
		                    ]
		                }
		            ],
		            ""itemGeneratorManager"": {
		                ""UseNewMethod"": true,
		                ""itemGenerators"": [{""generatorID"": 1, ""geneConditionDefault"": []}],
		                ""weightedItems"": [
		                    {""element"": {""type"": 1, ""color"": 1}, ""weight"": 1000},
		                    {""element"": {""type"": 1, ""color"": 2}, ""weight"": 1000},
							{""element"": {""type"": 1, ""color"": 3}, ""weight"": 1000},
							{""element"": {""type"": 1, ""color"": 4}, ""weight"": 1000},
							{""element"": {""type"": 1, ""color"": 5}, ""weight"": 1000},
							{""element"": {""type"": 1, ""color"": 6}, ""weight"": 1000}
		                ]
		            }
		        }
		    ]
		}";

		/// <summary>
		/// When false, Awake switches the tracker off while the editor is open, and GotoMap
		/// switches it back on.
		/// </summary>
		public static bool forceSendTrack = false;
		//Edit level from map.
		public static int editLevel = 0;
		/// <summary>
		/// Together with editLevel and testLevelConf, these are one-shot handoff values set outside
		/// this class; InitEditMode reads them once and then resets them to their defaults.
		/// </summary>
		public static int testLevelSeed = -1;
		public static LevelConfig testLevelConf = null;


		/// <summary>
		/// Set in OnApplicationQuit and never cleared, so it stays true for the rest of the
		/// process.
		/// </summary>
		private static bool _isAppQuitting = false;
		/// <summary>
		/// Statics outlive this component, so a reloaded editor scene reuses the same model,
		/// database, client and level model that Awake created the first time.
		/// </summary>
		private static LevelEditorController _current;
		private static LevelEditorModel _model;
		private static LELevelDB _db;
		private static LELevelModel _levelModel;
		private static LE_CS _cs;

		/// <summary>
		/// True when no GameManager singleton exists; testing a level and going to the map are
		/// refused in this mode.
		/// </summary>
		private bool _isStandaloneMode = false;
		private int _screenWidth;
		private int _screenHeight;
		/// <summary>
		/// Grid area in screen pixels (origin bottom-left); _gridCameraRect below is the same area
		/// in camera world units centered on the origin. Both are rebuilt by InitGridRect.
		/// </summary>
		private Rect _gridScreenRect;
		private Rect _gridCameraRect;
		public CameraAdapter cameraAdapter;

		public GameObject ui;
		public LEMainUI mainUI;
		public GameObject boardBg;
		public LEGrid grid;

		public static bool isAppQuitting
		{
			get
			{
				return _isAppQuitting;
			}
		}

		public static LevelEditorController current
		{
			get
			{
				return _current;
			}
		}

		public static LevelEditorModel model
		{
			get
			{
				return _model;
			}
		}

		public static LELevelDB db
		{
			get
			{
				return _db;
			}
		}

		public static LE_CS cs
		{
			get
			{
				return _cs;
			}
		}

		public static LELevelModel levelModel
		{
			get
			{
				return _levelModel;
			}
		}

		/// <summary>
		/// A level counts as new when it has never been synced, i.e. lastTime is still 0 as
		/// NewLevelMetaData creates it.
		/// </summary>
		public static bool IsNewLevelData(MTJSONObject metaData)
		{
			return
				metaData["lastTime"].i == 0;
		}

		/// <summary>
		/// Local changes exist when any curr* field differs from its last* counterpart; data
		/// changes are detected through the MD5 pair, not the level content itself.
		/// </summary>
		public static bool IsLevelDataChanged(MTJSONObject metaData)
		{
			return
				metaData["currAuthor"].s != metaData["lastAuthor"].s ||
				metaData["currMD5"].s != metaData["lastMD5"].s ||
				metaData["currUserTags"].s != metaData["lastUserTags"].s;
		}

		public bool isStandaloneMode
		{
			get
			{
				return _isStandaloneMode;
			}
		}

		public Rect gridScreenRect
		{
			get
			{
				return _gridScreenRect;
			}
		}

		public Rect gridCameraRect
		{
			get
			{
				return _gridCameraRect;
			}
		}

		/// <summary>
		/// Caches the screen size for LateUpdate's resize check and wires up the shared state
		/// before Start runs.
		/// </summary>
		private void Awake()
		{
			_screenWidth = Screen.width;
			_screenHeight = Screen.height;
			// Standalone mode is decided once here from whether GameManager exists; it is never
			// re-evaluated for this instance.
			_isStandaloneMode = !Singleton<GameManager>.IsInstantiated;
			if (_isStandaloneMode)
			{
				Debug.LogWarning("The level editor is running on standalone mode.\nYou can not test level.");
			}
			// Only the first editor instance builds the shared objects; later instances keep the
			// existing level model and its open level.
			if (_model == null)
			{
				_model = new LevelEditorModel();
				_db = new LELevelDB();
				_cs = new LE_CS();
				_levelModel = new LELevelModel();
				_model.Init();
			}
			_current = this;
			if (!_isStandaloneMode)
			{
				if (Cheat.Current != null)
				{
					Cheat.Current.ContentObj.SetActive(false);
				}
				if (SoundManager.Instance != null)
				{
					SoundManager.Instance.StopBGMusic();
				}
				// forceSendTrack lets tracking stay on inside the editor.
				if (!forceSendTrack && Tracker.Instance != null)
				{
					Tracker.Instance.isOn = false;
				}
			}
		}

		/// <summary>
		/// Clears the static reference and restores the cheat UI to the GameManager's cheat
		/// setting, which Awake had hidden.
		/// </summary>
		private void OnDestroy()
		{
			_current = null;
			if (!_isStandaloneMode && Cheat.Current != null)
			{
				Cheat.Current.ContentObj.SetActive(Singleton<GameManager>.Instance.IsCheat);
			}
		}

		private void OnApplicationQuit()
		{
			_isAppQuitting = true;
		}

		/// <summary>
		/// The grid rect and background must be sized before any level is opened. With no logged-in
		/// user, stored level metadata is checked and migrated first, and the login panel is shown
		/// whatever the result.
		/// </summary>
		private void Start()
		{
			InitGridRect();
			InitBoardBg();
			if (_model.username == null)
			{
				ValidateLevelDatas(delegate(bool succ)
				{
					LELoginAndVersionSelect.current.ShowLogin(true);
				});
			}
			else
			{
				InitEditMode(true);
			}
		}

		/// <summary>
		/// Polls the screen size every frame; on a change it recomputes the rects and background,
		/// then rescales and repositions the grid only when a level is open.
		/// </summary>
		private void LateUpdate()
		{
			int width = Screen.width;
			int height = Screen.height;
			if (width != _screenWidth || height != _screenHeight)
			{
				_screenWidth = width;
				_screenHeight = height;
				InitGridRect();
				InitBoardBg();
				if (_levelModel.isValid)
				{
					grid.InitScaleRange();
					grid.InitSizeAndPosition();
				}
			}
		}

		public bool IsCurrUser(string username)
		{
			return _model.username == username;
		}

		public bool IsCurrLevel(int level)
		{
			return _levelModel.isValid && _levelModel.id == level;
		}

		public void SetCurrentUser(string username)
		{
			_model.username = username;
		}

		/// <summary>
		/// A version switch triggers a full sync pull. isSwitchingVersion stays true until that
		/// pull finishes, so an interrupted switch is retried even when the same version is picked
		/// again. Pull status is not re-queried afterwards because the sync just fetched the server
		/// list.
		/// </summary>
		public void SetCurrentVersion(int version)
		{
			if (_model.lastVersion != version || _model.isSwitchingVersion)
			{
				_model.isSwitchingVersion = true;
				StartCoroutine(PullAllLevels(delegate()
				{
					_model.isSwitchingVersion = false;
					_model.lastVersion = version;
					InitEditMode(false);
				}, true));
			}
			else
			{
				InitEditMode(true);
			}
		}

		/// <summary>
		/// Requests the server's version list and reports usable versions newest first, or null on
		/// failure after showing an alert.
		/// </summary>
		public void PullAllVersions(System.Action<int[]> callback = null)
		{
			StartCoroutine(_cs.GetVersions(delegate(bool succ, MTJSONObject[] versionsInfo, string error) 
			{
				List<int> list = null;
				int[] resultArr = null;
				if (succ)
				{
					list = new List<int>(versionsInfo.Length);
					for (int i = 0, imax = versionsInfo.Length; i < imax; i++)
					{
						MTJSONObject vInfo = versionsInfo[i];
						int version = vInfo["confVersion"].i;
						// A missing "lock" counts as unlocked and a missing "visible" counts as
						// visible, so only explicit values hide a version.
						bool isLock = (vInfo.GetInt("lock", 0) == 1);
						bool isVisible = (vInfo.GetInt("visible", 1) == 1);
						if (version <= 0)
						{
							continue;
						}
						if (isLock)
						{
							continue;
						}
						if (!isVisible)
						{
							continue;
						}
						list.Add(version);
					}
					// Sort then Reverse gives descending order; e.g. versions 3, 0, 5 (locked) and
					// 7 yield [7, 3].
					list.Sort();
					list.Reverse();
					resultArr = list.ToArray();
				}
				else
				{
					string msg = "Request version list Failed!";
					if (!string.IsNullOrEmpty(error))
					{
						msg += "\n" + error;
					}
					LEAlertPanel.current.Show(msg, LEAlertPanel.OK, null
					                          , 3, TextAnchor.UpperCenter);
				}
				if (callback != null)
				{
					callback(resultArr);
				}
			}));
		}

		//level <= 0: Create an empty level.
		//seed < 0: Open the seed of the level
		public bool OpenLevel(int level, int seed = -1)
		{
			// Non-positive ids are rejected outright and nothing changes. On success this returns
			// true and records the level and seed both on the main UI and as the model's last
			// opened level.
			if (level <= 0)
			{
				return false;
			}
			// Re-opening the level already in memory keeps its unsaved state; only the seed may
			// change, and seed -1 keeps the current seed.
			if (IsCurrLevel(level))
			{
				if (seed != -1)
				{
					_levelModel.EditSeed(seed);
				}
			}
			else
			{
				// A level with no stored data is initialised fresh by id. Stored data must first
				// pass CanEdit, and on failure the reason is shown and nothing is opened.
				MTJSONObject levelData = _db.ReadLevelData(level);
				if (levelData == null)
				{
					_levelModel.Init(level);
				}
				else
				{
					string errorTip = LELevelModel.CanEdit(levelData);
					if (!string.IsNullOrEmpty(errorTip))
					{
						LEAlertPanel.current.Show("Can not edit this level, because:\n" + errorTip,
						                          LEAlertPanel.OK, null,
						                          3, TextAnchor.UpperLeft);
						return false;
					}
					_levelModel.Init(levelData, seed);
				}
			}
			// Reached on all successful paths, so the UI and the remembered last level always
			// match what is loaded.
			mainUI.SetLevelInfo(_levelModel.id, _levelModel.seedId);
			_model.SetLastLevelInfo(_levelModel.id, _levelModel.seedId);
			return true;
		}

		/// <summary>
		/// Clears the level model, the grid and the undo/redo operation history together, so no
		/// operation can refer to a closed level. It does nothing when no level is open.
		/// </summary>
		public void CloseCurrentLevel()
		{
			if (!_levelModel.isValid)
			{
				return;
			}
			_levelModel.Reset();
			grid.Reset();
			OperationManager.Current.Reset();
		}

		/// <summary>
		/// Reloads the open level from the database, discarding in-memory edits. Id and seed are
		/// read before CloseCurrentLevel, which invalidates the model.
		/// </summary>
		public void ReopenCurrentLevel()
		{
			if (!_levelModel.isValid)
			{
				return;
			}
			// These must be captured first: after Reset the model no longer reports them.
			int currLevel = _levelModel.id;
			int currSeedId = _levelModel.seedId;
			CloseCurrentLevel();
			if (_db.HasLevelData(currLevel))
			{
				OpenLevel(currLevel, currSeedId);
				// If the previous seed no longer exists in the reloaded data, editing falls back
				// to seed 0.
				if (!_levelModel.isValidSeed)
				{
					_levelModel.EditSeed(0);
				}
			}
			else
			{
				// When the level was removed from the database, the first stored level opens
				// instead, or level 1 when the database is empty (GetFirstLevelId returns 0).
				int level = _db.GetFirstLevelId();
				if (level == 0)
				{
					level = 1;
				}
				OpenLevel(level);
			}
		}

		/// <summary>
		/// Tries id+1 first, then the next id in database order. For ids [1, 2, 5] with level 2
		/// open, level 3 is missing and index 1 leads to 5. With no open level or no next id, level
		/// stays 0 and OpenLevel refuses it.
		/// </summary>
		public void OpenNextLevel()
		{
			int level = 0;
			if (_levelModel.isValid)
			{
				level = _levelModel.id + 1;
				if (!_db.HasLevelData(level))
				{
					level = 0;
					int[] levels = _db.GetAllLevelIds();
					int index = Array.IndexOf(levels, _levelModel.id);
					if (index != -1 && index + 1 < levels.Length)
					{
						level = levels[index + 1];
					}
				}
			}
			OpenLevel(level);
		}

		/// <summary>
		/// Discarding changes happens only after a YES confirmation; any other answer reports false
		/// to the callback.
		/// </summary>
		public void ResetLevel(int level, System.Action<bool> callback = null)
		{
			LEAlertPanel.current.Show(
				string.Format("Are you sure you want to discard all the changes of level({0}) ?",
				              level),
				LEAlertPanel.YESNO, delegate(int optionType)
				{
					if (optionType == LEAlertPanel.YES)
					{
						DoResetLevel(level, callback);
					}
					else if (callback != null)
					{
						callback(false);
					}
				}, 2, TextAnchor.UpperCenter);
		}

		/// <summary>
		/// The callback accepts the result but takes no further action on it.
		/// </summary>
		public void ResetCurrLevel()
		{
			if (_levelModel.isValid)
			{
				ResetLevel(_levelModel.id, delegate(bool succ)
				           {
					if (succ)
					{
					}
				});
			}
		}

		/// <summary>
		/// The open level is tested from its in-memory data; other levels are read from the
		/// database. CanTest runs before the standalone check, so its reasons are reported first.
		/// </summary>
		public bool TestLevel(int level, int seed)
		{
			MTJSONObject levelData = null;
			if (IsCurrLevel(level))
			{
				levelData = _levelModel.data;
			}
			else
			{
				levelData = _db.ReadLevelData(level);
			}
			if (levelData != null)
			{
				string errorTip = LELevelModel.CanTest(levelData, seed);
				if (!string.IsNullOrEmpty(errorTip))
				{
					LEAlertPanel.current.Show("Can not test this level, because:\n" + errorTip,
					                          LEAlertPanel.OK, null,
					                          3, TextAnchor.UpperLeft);
					return false;
				}
				// Testing needs GameManager, which standalone mode lacks.
				if (_isStandaloneMode)
				{
					LEAlertPanel.current.Show("Can not test level in standalone mode!",
					                          LEAlertPanel.OK, null,
					                          3, TextAnchor.UpperCenter);
					return false;
				}
				Singleton<GameManager>.Instance.TestLevelSeed(level, seed, levelData); 
				return true;
			}
			LEAlertPanel.current.Show(string.Format("Load Level[{0}] data Failed!", level),
			                          LEAlertPanel.OK, null, 3, TextAnchor.UpperCenter);
			return false;
		}

		/// <summary>
		/// Proposes the lowest free id and passes the user's value, cast to int, to DoNewLevel; a
		/// null value means the input was cancelled.
		/// </summary>
		public void NewLevel(bool open = true, System.Action<bool> callback = null)
		{
			int newLevel = GetDefaultNewLevelId();
			LECommonInputPanel.current.Show("NEW", "Lv.", delegate(object value)
			{
				if (value != null)
				{
					DoNewLevel((int)value, open, callback);
				}
			}, newLevel.ToString());
		}

		/// <summary>
		/// The level is tested only after a successful save, so the test uses the data just
		/// written.
		/// </summary>
		public void TestCurrLevel()
		{
			SaveCurrLevel(delegate(bool succ)
			              {
				if (succ)
				{
					TestLevel(_levelModel.id, _levelModel.seedId);
				}
			});
		}

		/// <summary>
		/// Save is called on the level model before the panel opens.
		/// </summary>
		public void ShowConfigPanel()
		{
			if (!_levelModel.isValid)
			{
				return;
			}
			_levelModel.Save();
			LELevelConfigPanel.current.Show();
		}

		public void ShowLevelSeedPanel()
		{
			if (!_levelModel.isValid)
			{
				return;
			}
			_levelModel.Save();
			LELevelSeedPanel.current.Show();
		}

		/// <summary>
		/// Fails through the callback when no level is open, so callers always receive an answer.
		/// </summary>
		public void SaveCurrLevel(System.Action<bool> callback = null)
		{
			if (!_levelModel.isValid)
			{
				if (callback != null)
				{
					callback(false);
				}
				return;
			}
			DoSaveLevel(callback);
		}

		public void SaveCurrLevelAs()
		{
			if (_levelModel.isValid)
			{
				SaveLevelAs(_levelModel.id);
			}
		}

		/// <summary>
		/// Like NewLevel, the suggested target is the lowest free level id; the copy itself is done
		/// by DoSaveLevelAs.
		/// </summary>
		public void SaveLevelAs(int fromLevel, bool open = true, System.Action<bool> callback = null)
		{
			int newLevel = GetDefaultNewLevelId();
			LECommonInputPanel.current.Show("SAVE AS", "Lv.", delegate(object value)
			{
				if (value != null)
				{
					DoSaveLevelAs(fromLevel, (int)value, open, callback);
				}
			}, newLevel.ToString());
		}

		/// <summary>
		/// Needs both an open level and a valid current seed; the suggested target seed comes from
		/// the level model.
		/// </summary>
		public void SaveCurrSeedAs()
		{
			if (!_levelModel.isValid ||
			    !_levelModel.isValidSeed)
			{
				return;
			}
			int newSeed = _levelModel.GetDefaultNewSeedId();
			LECommonInputPanel.current.Show("Copy To Seed", "Seed", delegate(object value)
			{
				if (value != null)
				{
					DoSaveCurrSeedAs((int)value);
				}
			}, newSeed.ToString());
		}

		/// <summary>
		/// When the deleted seed was the one being edited, editing moves to seed 0 through
		/// OpenLevel, which calls EditSeed for the open level.
		/// </summary>
		public bool DeleteCurrLevelSeed(int seedId)
		{
			int currSeedId = _levelModel.seedId;
			if (_levelModel.DeleteSeed(seedId))
			{
				if (seedId == currSeedId)
				{
					OpenLevel(_levelModel.id, 0);
				}
				return true;
			}
			return false;
		}
		
		public void SaveCurrLevelFor()
		{
			if (_levelModel.isValid)
			{
				SaveLevelFor(_levelModel.id);
			}
		}

		/// <summary>
		/// The panel returns a target version and level; the push runs only when both are positive.
		/// </summary>
		public void SaveLevelFor(int fromLevel)
		{
			LELevelSaveForPanel.current.Show(fromLevel, delegate(int toVersion, int toLevel) {
				if (toVersion > 0 && toLevel > 0)
				{
					DoSaveLevelFor(fromLevel, toVersion, toLevel);
				}
			});
		}

		/// <summary>
		/// Saves first and pushes only on success; the alert is hidden so the save-success message
		/// does not stay up while the push coroutine starts.
		/// </summary>
		public void PushCurrLevel()
		{
			if (!_levelModel.isValid)
			{
				return;
			}
			LEWaitingPanel.current.Show();
			SaveCurrLevel(delegate(bool succ)
			              {
				if (succ)
				{
					LEAlertPanel.current.Hide();
					StartCoroutine(PushLevel(_levelModel.id));
				}
				LEWaitingPanel.current.Hide();
			});
		}

		/// <summary>
		/// Saves the model first so the list reflects current edits; with no open level the panel
		/// gets level 0 and seed -1.
		/// </summary>
		public void ShowLevelListPanel()
		{
			if (_levelModel.isValid)
			{
				_levelModel.Save();
				LELevelListPanel.current.Show(_levelModel.id, _levelModel.seedId);
			}
			else
			{
				LELevelListPanel.current.Show(0, -1);
			}
		}

		/// <summary>
		/// The save result is not checked: the scene change goes ahead whenever GameManager exists,
		/// and tracking is re-enabled on the way out.
		/// </summary>
		public void GotoMap()
		{
			SaveCurrLevel(delegate(bool succ)
			              {
				if (_isStandaloneMode)
				{
					LEAlertPanel.current.Show("Can not go to the map scene in standalone mode!",
					                          LEAlertPanel.OK, null,
					                          3, TextAnchor.UpperCenter);
					return;
				}
				if (Tracker.Instance != null)
				{
					Tracker.Instance.isOn = true;
				}
				Singleton<GameManager>.Instance.GotoMapScene(TrackChangeMapActionType.Invalid);
			});
		}

		/// <summary>
		/// Asks the server for all levels (level 0) of the current version and lights the pull
		/// alert icon when any server level is missing locally or has a modifyTime different from
		/// the stored lastTime.
		/// </summary>
		public void UpdatePullStatus()
		{
			StartCoroutine(_cs.GetLevels(_model.version, 0, delegate(bool succ, MTJSONObject[] levels, string error) {
				if (succ)
				{
					bool hasUpdate = false;
					for (int i = 0, imax = levels.Length; i < imax; i++)
					{
						int level = levels[i]["level"].i;
						int modifyTime = levels[i]["modifyTime"].i;
						// The loop stops at the first difference, since a single update is enough
						// to show the icon.
						MTJSONObject metaData = _db.ReadLevelMetaData(level, true);
						if (metaData == null || metaData["lastTime"].i != modifyTime)
						{
							hasUpdate = true;
							break;
						}
					}
					LELevelListPanel.current.pullAllAlertIcon.SetActive(hasUpdate);
					mainUI.levelsAlertIcon.SetActive(LELevelListPanel.current.hasUpdate);
				}
			}, true));
		}

		//force: Will be coverage by server data.
		public IEnumerator PullLevel(int level, MTJSONObject levelInfo = null, System.Action<bool, string> callback = null, bool silent = false, bool force = false)
		{
			// Pulls one level and its snapshot, resolves conflicts with local edits, then rewrites
			// the last* and curr* metadata. Error messages each begin with a newline and are
			// appended to the failure alert and passed to the callback.
			LEWaitingPanel.current.Show();
			bool succ = false;
			bool needUpdate = true;
			bool needPullData = true;
			StringBuilder error = new StringBuilder();
			// Without levelInfo the server is queried for this level alone; the answer is accepted
			// only if it holds exactly one entry with the same id. DoResetLevel checks for the "No
			// level data" text to tell a missing level from a failed request.
			if (levelInfo == null)
			{
				yield return _cs.GetLevels(_model.version, level, delegate(bool getLevelsSucc, MTJSONObject[] levels, string getLevelsError)
				{
					if (getLevelsSucc)
					{
						// If neither branch sets levelInfo, everything below is skipped and succ
						// stays false.
						if (levels.Length == 1 && levels[0]["level"].i == level)
						{
							levelInfo = levels[0];
						}
						else
						{
							error.Append("\nNo level data on the server.");
						}
					}
					else
					{
						error.Append("\nPull level infomation failed!");
					}
				});
			}
			if (levelInfo != null)
			{
				string newAuthor = levelInfo["user"].s;
				string newMD5 = levelInfo["md5"].s;
				string newUserTags = levelInfo["tags"].s;
				string lastAuthor = null;
				string lastMD5 = null;
				string lastUserTags = null;
				// With no local metadata, both needPullData and needUpdate stay true, so the level
				// is downloaded and fresh metadata is built.
				MTJSONObject metaData = _db.ReadLevelMetaData(level, true);
				if (metaData != null)
				{
					lastAuthor = metaData["lastAuthor"].s;
					lastMD5 = metaData["lastMD5"].s;
					lastUserTags = metaData["lastUserTags"].s;
					// The content is downloaded only when the server MD5 differs from the last
					// synced one; an author or tag change alone refreshes just the metadata.
					needPullData = (newMD5 != lastMD5);
					needUpdate = needPullData ||
						(newAuthor != lastAuthor || newUserTags != lastUserTags);
					// A conflict exists only when both sides moved: the server differs from the
					// last sync and the local copy has unsynced changes. force skips the question
					// and lets server data win.
					if (!force && needUpdate && IsLevelDataChanged(metaData))
					{  
						bool holdon = true;
						LEAlertPanel.current.Show(string.Format("Conflict - Level({0})\n[Yes] Use server data({1})\n[No] Use your local data", level, levelInfo["user"].s), LEAlertPanel.YESNO, delegate(int optionType)
						{
							if (optionType == LEAlertPanel.NO)
							{
								needUpdate = false;
								needPullData = false;
							}
							holdon = false;
						}, 2, TextAnchor.UpperCenter); 

						// Yields each frame until the dialog callback clears holdon. Choosing No
						// keeps local data, yet the last* fields below are still set to the
						// server's values, so a later push uses the server's author and time as
						// its base.
						while (holdon)
						{
							yield return null;
						}
					}
				}
				// Level data and snapshot are fetched one after the other; succ ends true only if
				// both succeed.
				if (needPullData)
				{
					byte[] levelData = null;
					byte[] snapshotData = null;
					string levelFileId = levelInfo["confFiledId"].s;
					yield return _cs.PullLevel(levelFileId, delegate(bool pullDataSucc, byte[] data, string pullDataError)
					{
						succ = pullDataSucc;
						if (succ)
						{
							levelData = data;
						}
						else
						{
							error.Append("\nPull level data failed!"); 
						}
					});
					string snapshotFileId = levelInfo["thumbnailFileId"].s;
					yield return _cs.PullLevel(snapshotFileId, delegate(bool pullSnapshotSucc, byte[] data, string pullSnapshotError)
					{
						// succ stays false if the level data pull failed, so both pulls must
						// succeed; the write below is also skipped because levelData stays null.
						succ = succ && pullSnapshotSucc;
						if (pullSnapshotSucc)
						{
							snapshotData = data;
						}
						else
						{
							error.Append("\nPull Level Snapshot Failed!"); 
						}
					});
					// Files are written only when both downloads produced bytes; succ is then
					// taken from the write results.
					if (levelData != null && snapshotData != null)
					{
						succ = _db.WriteLevelDataBytes(level, levelData);
						succ = _db.WriteLevelSnapshot(level, snapshotData);
					}
				}
				else
				{
					// Nothing needed downloading, so the metadata update counts as success.
					succ = true;
				}
				// last* always moves to the server's values on success, recording this pull as the
				// new sync point.
				if (succ)
				{
					int newTime = levelInfo["modifyTime"].i;
					if (metaData == null)
					{
						metaData = NewLevelMetaData();
					}
					metaData.Set("lastAuthor", newAuthor);
					metaData.Set("lastTime", newTime);
					metaData.Set("lastMD5", newMD5);
					metaData.Set("lastUserTags", newUserTags);
					// curr* fields follow the server only when an update was accepted; after a No
					// in the conflict dialog they keep the local values.
					if (needUpdate)
					{
						// Tags and pattern are recomputed from the level data now on disk whenever
						// that data was replaced or the author changed.
						if (needPullData || metaData["currAuthor"].s != newAuthor)
						{
							metaData.Set("currAuthor", newAuthor);
							MTJSONObject levelData = _db.ReadLevelData(level);
							LELevelModel.UpdatePredefTags(levelData, metaData);
							metaData.Set("pattern", LELevelModel.GetLevelPattern(levelData).ToString());
						}
						if (metaData["currMD5"].s != newMD5)
						{
							metaData.Set("currMD5", newMD5);
						}
						if (metaData["currUserTags"].s != newUserTags)
						{
							metaData.Set("currUserTags", newUserTags);
						}
					}
					succ = _db.WriteLevelMetaData(level, metaData);
				}
			}
			// Reloads the editor only when the open level's file was actually replaced.
			if (succ && needPullData && IsCurrLevel(level))
			{
				ReopenCurrentLevel();
			}
			if (!silent)
			{
				if (succ)
				{
					LEAlertPanel.current.Show(string.Format("Pull level({0}) successfully!", level),
					                          LEAlertPanel.NORMAL, null, 1, TextAnchor.UpperCenter);
				}
				else
				{
					string tip = string.Format("Pull level({0}) failed!", level);
					if (error.Length > 0)
					{
						tip += error.ToString();
					}
					LEAlertPanel.current.Show(tip,
					                          LEAlertPanel.OK, null, 3, TextAnchor.UpperCenter);
				}
			}
			// The callback runs after any alert and before the waiting panel is hidden.
			if (callback != null)
			{
				callback(succ, error.ToString());
			}
			LEWaitingPanel.current.Hide();
		}

		/// <summary>
		/// Pulls every server level of the current version in turn. Failures get a retry, skip or
		/// stop prompt; in sync mode the only choice is retry, and force is on so server data
		/// overrides local edits without a conflict prompt.
		/// </summary>
		public IEnumerator PullAllLevels(System.Action callback = null, bool sync = false)
		{
			LEWaitingPanel.current.Show();
			HashSet<int> localLevels = null;
			// In sync mode, ids present locally but absent from the server are collected here for
			// cleanup after the loop.
			if (sync)
			{
				localLevels = new HashSet<int>(_db.GetAllLevelIds());
			}
			MTJSONObject[] levelsInfo = null;
			bool getLevelsSucc = false;
			yield return _cs.GetLevels(_model.version, 0, delegate(bool succ, MTJSONObject[] levels, string error) {
				getLevelsSucc = succ;
				levelsInfo = levels;
			});
			// Progress is shown 1-based; e.g. the first of 40 levels displays 1/40.
			if (levelsInfo != null && levelsInfo.Length > 0)
			{
				for (int i = 0, imax = levelsInfo.Length; i < imax; )
				{					
					LEWaitingPanel.current.SetProgressNumber((i+1), imax);
					bool holdon = false;
					bool retry = false;
					bool stop = false;
					MTJSONObject levelInfo = levelsInfo[i];
					int level = levelInfo["level"].i;
					if (sync)
					{
						localLevels.Remove(level);
					}
					// Each pull is silent so only the retry prompt appears; the loop then waits on
					// holdon until the user answers.
					yield return PullLevel(level, levelInfo, delegate(bool succ, string error)
					{
						if (!succ)
						{
							holdon = true;
							string tip;
							if (sync)
							{
								tip = string.Format("Pull level({0}) failed!\n Please press [Yes] to retry.", level);
							}
							else
							{
								tip = string.Format("Pull level({0}) failed!\n[Yes] Retry  [No] Skip  [Cancel] Stop", level);
							}
							// Sync mode offers only YES, so the user can only retry until the pull
							// succeeds.
							int panelType = sync ? LEAlertPanel.YES : LEAlertPanel.YESNOCANCEL;
							LEAlertPanel.current.Show(tip, panelType, delegate(int optionType)
							                          {
								if (optionType == LEAlertPanel.YES)
								{
									retry = true;
								}
								else if (optionType == LEAlertPanel.NO)
								{
								}
								else
								{
									stop = true;
								}
								holdon = false;
							}, 2, TextAnchor.UpperCenter);
						}
					}, true, sync);
					while (holdon)
					{
						yield return null;
					}
					// i-- cancels the i++ below, so a retry repeats the same level.
					if (retry)
					{
						i--;
					}
					else if (stop)
					{
						break;
					}
					i++;
				}
			}
			// Cleanup runs only when the server list was fetched, so a failed request never
			// deletes local levels. Among levels missing from the server, only those that were
			// synced before and have no local changes are deleted.
			if (sync && getLevelsSucc)
			{
				foreach (int level in localLevels)
				{
					MTJSONObject metaData = _db.ReadLevelMetaData(level, true);
					if (!IsNewLevelData(metaData) && !IsLevelDataChanged(metaData))
					{
						_db.DeleteLevel(level);
					}
				}
			}
			if (callback != null)
			{
				callback();
			}
			LEWaitingPanel.current.Hide();
			LELevelListPanel.current.pullAllAlertIcon.SetActive(false);
			mainUI.levelsAlertIcon.SetActive(LELevelListPanel.current.hasUpdate);
		}

		/// <summary>
		/// Uploads a level, by default to the current version and the same id, or as a copy to
		/// another version and/or level id. It requires data, snapshot and metadata to exist. Only
		/// a same-version, same-id push updates the local last* metadata.
		/// </summary>
		public IEnumerator PushLevel(int level, System.Action<bool, string> callback = null, bool silent = false, bool force = false, int toVersion = 0, int toLevel = 0)
		{
			if (toVersion <= 0)
			{
				toVersion = _model.version;
			}
			if (toLevel <= 0)
			{
				toLevel = level;
			}
			bool toCurrVer = (toVersion == _model.version);
			bool toSameLv = (toLevel == level);
			LEWaitingPanel.current.Show();
			bool succ = false;
			StringBuilder error = new StringBuilder();
			// All three stores must exist; the checks chain so a missing piece stops the rest.
			bool hasData = _db.HasLevelData(level);
			if (hasData)
			{
				hasData = _db.HasLevelSnapshot(level);
			}
			if (hasData)
			{
				hasData = _db.HasLevelMetaData(level);
			}
			if (hasData)
			{
				// The loop body always ends in a break and runs once, giving the early exits below
				// a single place to jump out.
				while (true)
				{
					byte[] levelData = _db.ReadLevelDataBytes(level);
					byte[] snapshotData = _db.ReadLevelSnapshotBytes(level);
					MTJSONObject metaData = _db.ReadLevelMetaData(level, true);
					bool dataBroken = 
						(levelData == null ||
						 snapshotData == null ||
						 metaData == null);
					if (!dataBroken)
					{
						// A push to the current version with no local changes and no force
						// succeeds without contacting the server. Copies to another version skip
						// this check because the local metadata does not describe that target.
						if (toCurrVer && !force && !IsLevelDataChanged(metaData))
						{
							succ = true;
							break;
						}
						// The file's MD5 must equal the recorded currMD5; a mismatch means the
						// file changed outside the editor's save path, and it is reported as
						// broken.
						string currMD5 = _db.GetLevelDataMD5(level);
						if (currMD5 != metaData["currMD5"].s)
						{
							dataBroken = true;
						}
					}
					if (dataBroken)
					{
						error.Append("\nBroken level data!");
						break;
					}
					// Pushing under another id rewrites the level id inside the JSON and
					// re-serializes it, leaving the local file untouched.
					if (!toSameLv)
					{
						MTJSONObject levelDataObj = _db.ReadLevelData(level);
						LELevelModel.SetLevelId(levelDataObj, toLevel);
						levelData = FileUtil.StringToByteArr(
							MTJSON.Serialize(levelDataObj, true, false));
					}
					// The last synced author and time are sent as the base the server compares
					// against; after a conflict they are replaced with the server's values.
					string lastAuthor = metaData["lastAuthor"].s;
					int lastTime = metaData["lastTime"].i;
					bool repush = false;
					// Repeats the push while the user, or the copy rules, choose to override a
					// refusal.
					do
					{
						repush = false;
						bool holdon = false;
						yield return _cs.PushLevel(metaData["currAuthor"].s, toVersion, toLevel, 
						                           levelData, snapshotData, lastAuthor, lastTime, metaData["currUserTags"].s,
						                           delegate(bool pushSucc, MTJSONObject levelInfo, string pushError)
						{ 
							succ = pushSucc;
							string newAuthor = string.Empty;
							int newTime = 0;
							if (levelInfo != null)
							{
								newAuthor = levelInfo["lastAuthor"].s;
								newTime = levelInfo["lastTime"].i;
							}
							if (succ)
							{
								// Only a push of this exact level to the current version becomes
								// the new sync point, copying curr* into last* along with the
								// server's new time.
								if (toCurrVer && toSameLv)
								{
									metaData.Set("lastAuthor", metaData["currAuthor"].s);
									metaData.Set("lastTime", newTime);
									metaData.Set("lastMD5", metaData["currMD5"].s);
									metaData.Set("lastUserTags", metaData["currUserTags"].s);
									_db.WriteLevelMetaData(level, metaData);
								}
							}
							else if (pushError == "Refuse")
							{
								// For the level's own slot the user chooses whether to overwrite
								// the newer server copy; for copies the override happens silently
								// with the server's author and time as the new base.
								if (toCurrVer && toSameLv)
								{
									holdon = true;
									LEAlertPanel.current.Show(string.Format("Conflict - Level({0})\nThe server data has been modified by {1}. Do you want to override it?", level, newAuthor), LEAlertPanel.YESNO, delegate(int optionType)
									                          {
										if (optionType == LEAlertPanel.YES)
										{
											repush = true;
											lastAuthor = newAuthor;
											lastTime = newTime;
										}
										holdon = false;
									}, 2, TextAnchor.UpperCenter);
								}
								else
								{
									// Copy targets are overwritten without asking, using the
									// refusal's author and time as the base.
									repush = true;
									lastAuthor = newAuthor;
									lastTime = newTime;
								}
							}
							else
							{
								error.Append("\n" + pushError);
							}
						});
						// Keeps the coroutine paused while the conflict dialog is open.
						while (holdon)
						{
							yield return null;
						}
					}
					while (repush);
					break;
				}
			}
			else
			{
				error.Append("\nNo level data!");
			}
			
			// The alert text depends on whether this was a normal push or a copy to another
			// version or level.
			if (!silent)
			{
				if (succ)
				{
					if (toCurrVer && toSameLv)
					{
						LEAlertPanel.current.Show(string.Format("Push level({0}) successfully!", level),
						                          LEAlertPanel.NORMAL, null, 1, TextAnchor.UpperCenter);
					}
					else
					{
						LEAlertPanel.current.Show(
							string.Format("Save level({0}) for version({1}) level({2}) successfully!", level, toVersion, toLevel),
							LEAlertPanel.NORMAL, null, 1, TextAnchor.UpperCenter);
					}
				}
				else
				{
					string tip = null;
					if (toCurrVer && toSameLv)
					{
						tip = string.Format("Push level({0}) failed!", level);
					}
					else
					{
						tip = string.Format("Save level({0}) for version({1}) level({2}) failed!", level, toVersion, toLevel);
					}
					if (error.Length > 0)
					{
						tip += error.ToString();
					}
					LEAlertPanel.current.Show(tip, LEAlertPanel.OK, null, 3, TextAnchor.UpperCenter);
				}
			}
			if (callback != null)
			{
				callback(succ, error.ToString());
			}
			LEWaitingPanel.current.Hide();
		}

		/// <summary>
		/// Pushes every local level silently, with the same retry, skip and stop handling as
		/// PullAllLevels; force is passed through so unchanged levels are pushed too.
		/// </summary>
		public IEnumerator PushAllLevels(System.Action callback = null, bool force = false)
		{
			LEWaitingPanel.current.Show();
			int[] allLevelIds = _db.GetAllLevelIds();
			for (int i = 0, imax = allLevelIds.Length; i < imax; )
			{
				LEWaitingPanel.current.SetProgressNumber((i+1), imax);
				bool holdon = false;
				bool retry = false;
				bool stop = false;
				int level = allLevelIds[i];
				yield return PushLevel(level, delegate(bool succ, string error)
				{
					if (!succ)
					{
						holdon = true;
						LEAlertPanel.current.Show(string.Format("Push level({0}) failed!\n[Yes] Retry  [No] Skip  [Cancel] Stop", level), LEAlertPanel.YESNOCANCEL, delegate(int optionType)
						                          {
							if (optionType == LEAlertPanel.YES)
							{
								retry = true;
							}
							else if (optionType == LEAlertPanel.NO)
							{
							}
							else
							{
								stop = true;
							}
							holdon = false;
						}, 2, TextAnchor.UpperCenter);
					}
				}, true, force);
				while (holdon)
				{
					yield return null;
				}
				// i-- offsets the i++ below so the same level is pushed again.
				if (retry)
				{
					i--;
				}
				else if (stop)
				{
					break;
				}
				i++;
			}
			if (callback != null)
			{
				callback();
			}
			LEWaitingPanel.current.Hide();
		}

		/// <summary>
		/// Recomputes a level's pattern from its stored data and writes it into the metadata,
		/// reading the metadata when none is passed in.
		/// </summary>
		public LELevelPattern UpdateLevelMetaPattern(int level, MTJSONObject metaData = null)
		{
			if (metaData == null)
			{
				metaData = _db.ReadLevelMetaData(level, true);
			}
			MTJSONObject levelData = _db.ReadLevelData(level);
			LELevelPattern pattern = LELevelModel.GetLevelPattern(levelData);
			metaData.Set("pattern", pattern.ToString());
			_db.WriteLevelMetaData(level, metaData);
			return pattern;
		}

		/// <summary>
		/// Converts the fixed margins into a camera-space rect and a screen-space rect. Example:
		/// camera 7.2x12.8, reference 720x1280, matching width, gives referScale 0.01; camera rect
		/// (-3.2, -5.87, 5.96, 11.87) and, on a 720x1280 screen, screen rect (40, 53, 596, 1187).
		/// </summary>
		private void InitGridRect()
		{
			float cameraWidth = cameraAdapter.cameraSize.width;
			float cameraHeight = cameraAdapter.cameraSize.height;
			CanvasScaler canvasScaler = ui.GetComponent<CanvasScaler>();
			float referWidth = canvasScaler.referenceResolution.x;
			float referHeight = canvasScaler.referenceResolution.y;
			float referScale = 0;
			// Only an exact 0 (full width match) uses width; any other match value, including
			// blended ones, scales by height.
			if (canvasScaler.matchWidthOrHeight == 0)
			{
				referScale = cameraWidth / referWidth;
			}
			else
			{
				referScale = cameraHeight / referHeight;
			}
			_gridCameraRect = new Rect
			{
				x = -cameraWidth * 0.5f + GRID_RECT_LEFT * referScale,
				y = -cameraHeight * 0.5f + GRID_RECT_BOTTOM * referScale,
				width = cameraWidth - (GRID_RECT_RIGHT + GRID_RECT_LEFT) * referScale,
				height = cameraHeight - (GRID_RECT_TOP + GRID_RECT_BOTTOM) * referScale,
			};
			// The screen rect uses the same fractions of the camera size, measured from the
			// bottom-left, so both rects cover the same area.
			_gridScreenRect = new Rect
			{
				x = Screen.width * (GRID_RECT_LEFT * referScale/cameraWidth),
				y = Screen.height * (GRID_RECT_BOTTOM * referScale/cameraHeight),
				width = Screen.width * (_gridCameraRect.width/cameraWidth),
				height = Screen.height * (_gridCameraRect.height/cameraHeight),
			};
		}

		/// <summary>
		/// Stretches the background sprite to fill the camera view and centers it. Example: a
		/// 100-pixel-wide sprite at 100 pixels per unit is 1 unit wide, so a 7.2-unit camera width
		/// gives scaleW 7.2.
		/// </summary>
		private void InitBoardBg()
		{
			float cameraWidth = cameraAdapter.cameraSize.width;
			float cameraHeight = cameraAdapter.cameraSize.height;
			Sprite spriteRef = boardBg.GetComponent<SpriteRenderer>().sprite;
			float spriteWidth = spriteRef.rect.width / spriteRef.pixelsPerUnit;
			float spriteHeight = spriteRef.rect.height / spriteRef.pixelsPerUnit;
			float scaleW = cameraWidth / spriteWidth;
			float scaleH = cameraHeight / spriteHeight;
			boardBg.transform.localScale = new Vector3(scaleW, scaleH, 1);
			Vector3 v3 = boardBg.transform.localPosition;
			v3.x = 0;
			v3.y = 0;
			boardBg.transform.localPosition = v3;
		}

		/// <summary>
		/// Chooses what to show on entering edit mode. A pending test configuration keeps the open
		/// level; otherwise the level requested from the map wins, then the open level, then the
		/// last opened level, then the first stored level or 1.
		/// </summary>
		private void InitEditMode(bool updatePullStatus = true)
		{
			if (testLevelConf == null)
			{
				// When the requested level is already open, only the grid is rebuilt, so unsaved
				// edits survive.
				if (editLevel > 0)
				{
					if (IsCurrLevel(editLevel))
					{
						grid.Init(_levelModel.grid);
					}
					else
					{
						OpenLevel(editLevel);
					}
				}
				else if (_levelModel.isValid)
				{
					grid.Init(_levelModel.grid);
				}
				else
				{
					// lastLevel and lastSeed are the values OpenLevel records through
					// SetLastLevelInfo.
					int lastLevel = _model.lastLevel;
					if (lastLevel > 0)
					{
						OpenLevel(lastLevel, _model.lastSeed);
					}
					else
					{
						int level = _db.GetFirstLevelId();
						if (level == 0)
						{
							level = 1;
						}
						OpenLevel(level);
					}
				}
			}
			else if (_levelModel.isValid)
			{
				grid.Init(_levelModel.grid);
			}
			mainUI.SetLevelInfo(_levelModel.id, _levelModel.seedId);
			// Clears the handoff values so they apply only once.
			editLevel = 0;
			testLevelConf = null;
			testLevelSeed = -1;
			if (updatePullStatus)
			{
				UpdatePullStatus();
			}
		}

		/// <summary>
		/// Returns one past the run of consecutive ids starting at 1, in the order the database
		/// returns them. For [1, 2, 3, 5] this is 4; for [2, 3] it is 1; for an empty database it
		/// is 1.
		/// </summary>
		private int GetDefaultNewLevelId()
		{
			int newLevel = 1;
			int[] levels = _db.GetAllLevelIds();
			for (int i = 0, imax = levels.Length; i < imax; i++)
			{
				if (newLevel != levels[i])
				{
					break;
				}
				newLevel++;
			}
			return newLevel;
		}

		/// <summary>
		/// Rejects ids of 0 or below and ids already present in memory or on disk. It then writes
		/// the template level, then its metadata; the callback gets true only when both writes
		/// succeed.
		/// </summary>
		private void DoNewLevel(int level, bool open, System.Action<bool> callback)
		{
			bool succ = false;
			if (level <= 0)
			{
				LEAlertPanel.current.Show(string.Format("Invalid level id({0}).", level),
				                          LEAlertPanel.OK, null,
				                          3, TextAnchor.UpperCenter);
			}
			else if (IsCurrLevel(level) || _db.HasLevelData(level))
			{
				LEAlertPanel.current.Show(string.Format("Level({0}) already exists.", level),
				                          LEAlertPanel.OK, null,
				                          3, TextAnchor.UpperCenter);
			}
			else
			{
				// Each call deserializes the template, so every new level starts from its own
				// fresh copy.
				MTJSONObject newLevelData = MTJSON.Deserialize(DEFAULT_LEVEL_DATA, true);

				LELevelModel.SetLevelId(newLevelData, level);
				if (_db.WriteLevelData(level, newLevelData))
				{
					// currMD5 comes from the written file, so the new level counts as unchanged
					// locally. lastTime stays 0, so IsNewLevelData keeps treating it as never
					// synced.
					MTJSONObject metaData = NewLevelMetaData();
					metaData.Set("currMD5", _db.GetLevelDataMD5(level));
					LELevelModel.UpdatePredefTags(newLevelData, metaData);
					metaData.Set("pattern", LELevelModel.GetLevelPattern(newLevelData).ToString());
					if (_db.WriteLevelMetaData(level, metaData))
					{
						// The open level is saved before switching, so its edits are not lost.
						if (open)
						{
							if (_levelModel.isValid)
							{
								SaveCurrLevel(null);
							}
							OpenLevel(level);
						}
						succ = true;
					}
                    else
					{
						succ = false;
					}
				}
			}
			if (callback != null)
			{
				callback(succ);
			}
		}

		/// <summary>
		/// Writes the level data and then the snapshot, then updates metadata only when the file
		/// MD5 changed. So the author and tags are restamped only for real content changes.
		/// </summary>
		private void DoSaveLevel(System.Action<bool> callback = null)
		{
			_levelModel.Save();
			bool succ = _db.WriteLevelData(_levelModel.id, _levelModel.data);
			if (succ)
			{
				// The background is hidden just for the capture so it does not appear in the
				// snapshot.
				boardBg.SetActive(false);

				byte[] snapshot = LETakePhotoForGrid.current.TakePhoto();
				boardBg.SetActive(true);
				succ = _db.WriteLevelSnapshot(_levelModel.id, snapshot);
			}
			if (succ)
			{
				MTJSONObject metaData = _db.ReadLevelMetaData(_levelModel.id, true);
				if (metaData == null)
				{
					metaData = NewLevelMetaData();
				}
				string currMD5 = metaData["currMD5"].s;
				string dbMD5 = _db.GetLevelDataMD5(_levelModel.id);
				// Missing metadata starts with an empty currMD5, which always differs here, so new
				// metadata is always written.
				if (dbMD5 != currMD5)
				{
					metaData.Set("currMD5", dbMD5);
					metaData.Set("currAuthor", model.username);
					LELevelModel.UpdatePredefTags(_levelModel.data, metaData);
					metaData.Set("pattern", LELevelModel.GetLevelPattern(_levelModel.data).ToString());
					succ = _db.WriteLevelMetaData(_levelModel.id, metaData);
				}
			}
			if (succ)
			{
				LEAlertPanel.current.Show(string.Format("Save level({0}) successfully!", _levelModel.id),
				                          LEAlertPanel.NORMAL, null, 1, TextAnchor.UpperCenter);
			}
			else
			{
				LEAlertPanel.current.Show(string.Format("Save level({0}) failed!", _levelModel.id),
				                          LEAlertPanel.OK, null, 3, TextAnchor.UpperCenter);
			}
			if (callback != null)
			{
				callback(succ);
			}
		}

		/// <summary>
		/// Copies level data and metadata to another id. Invalid or duplicate ids and a missing
		/// source fall through to the failure alert. An existing target needs confirmation, which
		/// re-enters this method with force set.
		/// </summary>
		private void DoSaveLevelAs(int fromLevel, int toLevel, bool open, System.Action<bool> callback, bool force = false)
		{
			bool succ = false; 
			// Read before validation; it decides whether the override prompt is needed.
			bool hasToLevel = _db.HasLevelData(toLevel); 
			if (fromLevel <= 0 || toLevel <= 0)
			{
				//Error
			}
			else if (fromLevel == toLevel)
			{
				//Error
			}
			else if (!_db.HasLevelData(fromLevel))
			{
				//Error
			}
			else if (!force && hasToLevel)
			{
				string tip;
				if (IsCurrLevel(toLevel))
				{
					tip = string.Format("Level({0}) is being edited.\nDo you want to override it?", toLevel);
				}
				else
				{
					tip = string.Format("Level({0}) already exists. Do you want to override it?", toLevel);
				}
				LEAlertPanel.current.Show(tip, LEAlertPanel.YESNO, delegate(int optionType) {
					if (optionType == LEAlertPanel.YES)
					{
						DoSaveLevelAs(fromLevel, toLevel, open, callback, true);
					}
				}, 2, TextAnchor.UpperCenter);
				return;
			}
			else if (IsCurrLevel(fromLevel))
			{
				// The open source is retargeted to toLevel in memory and saved there, including
				// its unsaved edits. The source's author and user tags are then copied onto the
				// new metadata.
				_levelModel.AsLevel(toLevel);
				SaveCurrLevel(null);
				MTJSONObject fromLevelMeta = _db.ReadLevelMetaData(fromLevel, true);
				MTJSONObject toLevelMeta = _db.ReadLevelMetaData(toLevel, true);
				toLevelMeta.Set("currAuthor", fromLevelMeta["currAuthor"].s);
				toLevelMeta.Set("currUserTags", fromLevelMeta["currUserTags"].s);
				_db.WriteLevelMetaData(toLevel, toLevelMeta);
				if (open)
				{
					OpenLevel(toLevel);
				}
				else
				{
					// Without open, the model is pointed back at the source id so editing
					// continues on fromLevel.
					_levelModel.AsLevel(fromLevel);
				}
				succ = true;
			}
			else
			{
				// A level not in memory is copied file-wise, then its embedded id is rewritten and
				// saved so data and id agree.
				_db.CopyLevel(fromLevel, toLevel);
				MTJSONObject toLevelData = _db.ReadLevelData(toLevel);
				LELevelModel.SetLevelId(toLevelData, toLevel);
				_db.WriteLevelData(toLevel, toLevelData);
				MTJSONObject fromLevelMeta = _db.ReadLevelMetaData(fromLevel, true);
				MTJSONObject toLevelMeta = _db.ReadLevelMetaData(toLevel, true);
				if (toLevelMeta == null)
				{
					toLevelMeta = NewLevelMetaData();
				}
				// Existing target metadata keeps its last* fields; new metadata starts unsynced.
				// currMD5 is recomputed because rewriting the id changes the file.
				toLevelMeta.Set("currAuthor", fromLevelMeta["currAuthor"].s);
				toLevelMeta.Set("currMD5", _db.GetLevelDataMD5(toLevel));
				toLevelMeta.Set("currUserTags", fromLevelMeta["currUserTags"].s);
				toLevelMeta.Set("predefTags", fromLevelMeta["predefTags"].s);
				toLevelMeta.Set("pattern", fromLevelMeta["pattern"].s);
				_db.WriteLevelMetaData(toLevel, toLevelMeta);
				if (IsCurrLevel(toLevel))
				{
					ReopenCurrentLevel();
				}
				succ = true;
			}
			if (succ)
			{
				LEAlertPanel.current.Show(string.Format("Save level({0}) as level({1}) successfully!", fromLevel, toLevel),
				                          LEAlertPanel.NORMAL, null, 1, TextAnchor.UpperCenter);
			}
			else
			{
				LEAlertPanel.current.Show(string.Format("Save level({0}) as level({1}) failed!", fromLevel, toLevel),
				                          LEAlertPanel.OK, null, 3, TextAnchor.UpperCenter);
			}
			if (callback != null)
			{
				callback(succ);
			}
		}

		/// <summary>
		/// Saving onto the current seed is a plain save. Another seed is created, or overwritten
		/// after confirmation, from the current one and then opened.
		/// </summary>
		private void DoSaveCurrSeedAs(int seed, bool force = false)
		{
			if (seed < 0)
			{
				return;
			}
			if (seed == _levelModel.seedId)
			{
				_levelModel.Save();
			}
			else
			{
				if (force || !_levelModel.HasSeed(seed))
				{
					_levelModel.AsSeed(seed);
					OpenLevel(_levelModel.id, seed);
				}
				else
				{
					LEAlertPanel.current.Show(string.Format("Do you want to override Seed({0}) ?", seed), LEAlertPanel.YESNO, delegate(int optionType) {
						if (optionType == LEAlertPanel.YES)
						{
							DoSaveCurrSeedAs(seed, true);
						}
					}, 2, TextAnchor.UpperCenter);
				}
			}
		}

		private void DoSaveLevelFor(int fromLevel, int toVersion, int toLevel)
		{
			if (IsCurrLevel(fromLevel))
			{
				SaveCurrLevel(null);
			}
			// force is set so the push is not skipped for unchanged data, since the target version
			// or level has its own state.
			StartCoroutine(PushLevel(fromLevel, null, false, true, toVersion, toLevel));
		}

		//callback: CallbackAction(succ)
		private void DoResetLevel(int level, System.Action<bool> callback = null)
		{
			// The local level data is not deleted directly. The last* fields are set equal to
			// curr* so PullLevel sees no local changes, skips the conflict prompt and downloads
			// whenever the server MD5 differs from the local file.
			MTJSONObject metaData = _db.ReadLevelMetaData(level, true);
			string lastAuthor = metaData["lastAuthor"].s;
			string currAuthor = metaData["currAuthor"].s;
			string lastMD5 = metaData["lastMD5"].s;
			string currMD5 = metaData["currMD5"].s;
			string lastUserTags = metaData["lastUserTags"].s;
			string currUserTags = metaData["currUserTags"].s;
			// Nothing is written when the fields already match.
			if (lastAuthor != currAuthor ||
			    lastMD5 != currMD5 ||
			    lastUserTags != currUserTags)
			{
				metaData.Set("lastAuthor", currAuthor);
				metaData.Set("lastMD5", currMD5);
				metaData.Set("lastUserTags", currUserTags);
				_db.WriteLevelMetaData(level, metaData);
			}
			// A non-silent pull that also shows its own result alert before the reset message
			// below.
			StartCoroutine(PullLevel(level, null, delegate(bool succ, string error)
			{
				if (!succ)
				{
					// When the server has no such level, the reset deletes the local copy. Any
					// other failure restores the original last* values so the unsynced state is
					// kept.
					if (error.IndexOf("No level data") != -1)
					{
						succ = _db.DeleteLevel(level);
					}
					else
					{
						metaData.Set("lastAuthor", lastAuthor);
						metaData.Set("lastMD5", lastMD5);
						metaData.Set("lastUserTags", lastUserTags);
						_db.WriteLevelMetaData(level, metaData);
					}
				}
				if (succ)
				{
					if (IsCurrLevel(level))
					{
						ReopenCurrentLevel();
					}
					LEAlertPanel.current.Show(string.Format("Reset level({0}) successfully!", level),
					                          LEAlertPanel.NORMAL, null, 1, TextAnchor.UpperCenter);
				}
				else
				{
					LEAlertPanel.current.Show(string.Format("Reset level({0}) failed!", level),
					                          LEAlertPanel.OK, null, 3, TextAnchor.UpperCenter);
				}
				if (callback != null)
				{
					callback(succ);
				}
			}));
		}

		/// <summary>
		/// Closes the open level and clears the level list and both update alert icons.
		/// </summary>
		private void CloseCurrentVersion()
		{
			CloseCurrentLevel();
			LELevelListPanel.current.Reset();
			mainUI.levelsAlertIcon.SetActive(false);
			LELevelListPanel.current.pullAllAlertIcon.SetActive(false);
		}

		//callback: CallbackAction(succ)
		private void ValidateLevelDatas(System.Action<bool> callback)
		{
			// Levels without metadata are deleted first; iterating backwards keeps RemoveAt from
			// shifting indexes not yet visited.
			List<int> allLevelIds = new List<int>(_db.GetAllLevelIds());
			if (allLevelIds.Count == 0)
			{
				if (callback != null)
				{
					callback(false);
				}
				return;
			}
			for (int i = allLevelIds.Count-1; i >= 0; i--)
			{
				int level = allLevelIds[i];
				if (!_db.HasLevelMetaData(level))
				{
					_db.DeleteLevel(level);
					allLevelIds.RemoveAt(i);
				}
			}
			if (allLevelIds.Count == 0)
			{
				if (callback != null)
				{
					callback(false);
				}
				return;
			}
			// Only the last remaining level's metadata is checked: if it already has currAuthor,
			// all levels are taken as up to date. Otherwise every level is migrated.
			MTJSONObject metaData = _db.ReadLevelMetaData(allLevelIds[allLevelIds.Count-1], true);
			if (metaData["currAuthor"] != null)
			{
				if (callback != null)
				{
					callback(false);
				}
			}
			else
			{
				StartCoroutine(DoUpdateAllLevelMetaDatas(allLevelIds, callback));
			}
		}

		private IEnumerator DoUpdateAllLevelMetaDatas(List<int> allLevelIds, System.Action<bool> callback)
		{
			LEWaitingPanel.current.Show();
			for (int i = 0, imax = allLevelIds.Count; i < imax; i++)
			{
				// Yields before each level, so one level is processed per frame while the waiting
				// panel is shown.
				yield return null;
				int level = allLevelIds[i];
				MTJSONObject metaData = _db.ReadLevelMetaData(level, true);
				metaData.Add("currAuthor", metaData["lastAuthor"].s);
				if (metaData["pattern"] == null)
				{
					MTJSONObject levelData = _db.ReadLevelData(level);
					metaData.Add("lastUserTags", string.Empty);
					metaData.Add("currUserTags", string.Empty);
					LELevelModel.UpdatePredefTags(levelData, metaData);
					metaData.Add("pattern", LELevelModel.GetLevelPattern(levelData).ToString());
				}
				_db.WriteLevelMetaData(level, metaData);
			}
			if (callback != null)
			{
				callback(true);
			}
			LEWaitingPanel.current.Hide();
		}

		/// <summary>
		/// Builds metadata for a level never synced: empty last* fields and lastTime 0, with the
		/// current user as currAuthor and every other field empty.
		/// </summary>
		private MTJSONObject NewLevelMetaData()
		{
			MTJSONObject metaData = MTJSONObject.CreateDict();
			metaData.Add("lastAuthor", string.Empty);
			metaData.Add("lastTime", 0);
			metaData.Add("lastMD5", string.Empty);
			metaData.Add("lastUserTags", string.Empty);
			metaData.Add("currAuthor", _model.username);
			metaData.Add("currMD5", string.Empty);
			metaData.Add("currUserTags", string.Empty);
			metaData.Add("predefTags", string.Empty);
			metaData.Add("pattern", string.Empty);
			return metaData;
		}

		/// <summary>
		/// Opens each stored level at seed 0 and saves it again, which rewrites data, snapshot and
		/// metadata. The half-second waits put time between opening and saving each level.
		/// </summary>
		private IEnumerator SaveAllLevels()
		{
			CloseCurrentLevel();
			int[] allLevelIds = _db.GetAllLevelIds();
			for (int i = 0, imax = allLevelIds.Length; i < imax; i++)
			{
				int level = allLevelIds[i];
				OpenLevel(level, 0);
				yield return new WaitForSeconds(0.5f);
				DoSaveLevel(null);
				yield return new WaitForSeconds(0.5f);
			}
		}

		/// <summary>
		/// Writes the current version's levels under persistentDataPath/&lt;version&gt;. Each
		/// level's seeds go to Seeds/seeds_&lt;id&gt;.conf (e.g. level 7 gives seeds_7.conf), and
		/// every level without its seeds goes into one levels.conf list.
		/// </summary>
		private void ExportAllLevels()
		{
			string outDir = Path.Combine(Application.persistentDataPath, _model.version.ToString());
			string seedDir = Path.Combine(outDir, "Seeds");
			if (!Directory.Exists(seedDir))
			{
				Directory.CreateDirectory(seedDir);
			}
			MTJSONObject groupJson = MTJSONObject.CreateDict();
			MTJSONObject levelsJson = MTJSONObject.CreateList();
			groupJson.Add("levels", levelsJson);
			// A single dictionary is reused for every seed file; its id and seeds are overwritten
			// each iteration before serializing.
			MTJSONObject seedsJson = MTJSONObject.CreateDict();
			seedsJson.Add("id", 0);
			seedsJson.Add("seeds", (MTJSONObject)null);
			int[] allLevelIds = _db.GetAllLevelIds();
			for (int i = 0, imax = allLevelIds.Length; i < imax; i++)
			{
				int level = allLevelIds[i];
				MTJSONObject levelJson = _db.ReadLevelData(level);
				seedsJson.Set("id", level);
				seedsJson.Set("seeds", levelJson["seeds"]);
				string seedPath = Path.Combine(outDir, "Seeds/seeds_" + level + ".conf");
				FileUtil.WriteAllText(seedPath, MTJSON.Serialize(seedsJson, true, false));
				// Seeds are removed only from this in-memory copy, after being written to their
				// own file; the stored level data is unchanged.
				levelJson.Remove("seeds");
				levelsJson.Add(levelJson);
			}
			string path = Path.Combine(outDir, "levels.conf");
			FileUtil.WriteAllText(path, MTJSON.Serialize(groupJson, true, false));
		}
	}
}
