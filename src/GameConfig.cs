using QuabeRex;
using QuabeRex.Utils;
using System;
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class GameConfig : Singleton<GameConfig>
{
	#region Static constants
	public const string BUILD_TAG = "[release.r46.3]190716_b2_android_nodebug_split (上10:44)";

	public const string APP_VERSION = "1.46.3";

    public const string APP_NAME = "Matchington Mansion";

	public const string APP_ID = "1019";

	public const string APP_KEY = "YOUR_APP_KEY";

	public const string APP_VERSION_NAME = "hop";

	public static int CONF_DATA_VERSION = 1;

	public static readonly int[] CONF_VERSIONS = new int[] {
		460000, 460001, 460002
	};

    public const string UI_VIEW_SHOW_START = "UI_VIEW_SHOW_START";

    public const string UI_VIEW_SHOW_FINISHED = "UI_VIEW_SHOW_FINISHED";

	public const string MAP_OBJECT_ON_CLICK = "MAP_OBJECT_ON_CLICK";

	public static readonly string[] ABTEST_PROPORTION_CONF = new string[]{"0.399", "400.699", "700.999"};

	public const string AB_DEFAULT_POLICY = "d";

	public const string AB_SMALL_POLICY = "s";

	public const string AB_NAME_LOADING_ANIMATION = "loadinganim.ab";

	public const string AB_NAME_LEVEL_GROPGRESS = "levelprogress.ab";

	public const string AB_NAME_HARD_LEVEL_RES = "hardlevel.ab";

	public const string AB_NAME_ADD5_ADS = "addfiveads.ab";

	public const string AB_NAME_LEVEL_BG = "levelbg.ab";

	public const string AB_NAME_LEVEL_START = "startboxads.ab";
	public static string[] AUTO_DOWNLOAD_AB = new string[] { 
		"musics.ab", 
		"timelimiteddecoractivitymoodtexture.ab", 
        AB_NAME_LOADING_ANIMATION, 
        AB_NAME_LEVEL_GROPGRESS, 
        AB_NAME_HARD_LEVEL_RES, 
		AB_NAME_ADD5_ADS, 
        AB_NAME_LEVEL_BG,           
		AB_NAME_LEVEL_START };

    public static string[] SECOND_ROOM_NEED_AB = new string[] { "config.ab", "charactor_anim_download_c1.ab", "charactor_anim_download_c3.ab", "charactor_anim_download_c4.ab", "charactor_anim_download_c5.ab", "charactor_anim_download_c6.ab", "charactor_anim_download_c7.ab"};

	public static HashSet<string> PackRoomIds = new HashSet<string>() {"Doorway", "Entrance"};
	
	public const string VISITING_UNLOCK_TASK = "T_EntranceMeettheNeighbors";
	
	public const string WISHING_TREE_UNLOCK_TASK = "T_BedroomCleanWishtree";
    
	// 方便测试
	public const string VERSION_SERVICE = "https://version.example/version";

	public const string VERSION_SERVICE_CHEAT = "https://version-beta.example/version";
	
	/// <summary>
	/// 插帧补偿误差比例
	/// </summary>
	public const float MAP_EDITORHOLD_BASE = 0.2f;

	/// <summary>
	/// 插帧计算误差临界值
	/// </summary>
	public const float MAP_EDITORHOLD_THRESHOLD = 0.5f;

	public const int WINDOW_BG_PER_LEVEL = 15;

	public const int WINDOW_BG_COUNT = 8;
	
	public const int FLYMOB_ROUND_MAX_FILL_NUM = 2;
	
	public const int HONEYJAR_HONEY_COUNT = 9;
	
	public const float COMPLEX_BORN_TIME = 0.3f;
	
	public const float HONEYJAR_EXPLODE_SPEED = 8f;
	
	public const float STRIPED_EXPLODE_SPEED = 19f;
	
	public const float STRIPED_EXPLODE_TIME = 0.4f;
	
	public const float SQUARE_STRIP_EXPLODE_DELAY = 0.2f;
	
	public const float COLOR_COLOR_EXPLODE_DELAY = 2.7f;

	public const float COLOR_COLOR_EXPLODE_DELAY_MAGIC_MIRROR = 0.6f;

	public const float COLOR_COLOR_EXPLODE_SPEED = 12f;
	
	public const float COLOR_COLOR_EXPLODE_TIME = 1.2f;
	
	public const float SQUARE_2ND_EXPLODE_DELAY = 0.3f;
	
	public const float VISIT_WAIT_SERVER_TIME_LENGTH = 7f;
		
	public const int SKINGROUP_INIT_COUNT = 3;
	
	public const string PLAY_NAME_KEY = "P0";

	public const string CONF_CRY_KEY = "YOUR_CONF_KEY";
	
	public const float PARTICLE_ZOREDER = -10f;

	public const int DEFAULT_MAX_VISIBLE_ROWS = 9;
	
	public const int DEFAULT_MAX_VISIBLE_COLS = 12;

	public static bool MATCH_FOURSQUARE = true;

    public static bool MATCH_DYE_BOMB = false;
	
	public const float SWAP_TIME = 0.167f;
	
	public const float SWAP_SCALE = 1.3f;
	
	public const float COMPLEX_GATHER_TIME = 0.1f;
	
	public const float ELIMINATE_TIME = 0.334f;
	
	public const float GIFT_ELIMINATE_TIME = 0f;
	
	public const float COMPLEX_COMBIN_TIME = 0.7f;

	public const float COLOR_PROP_DELAY_TIME = 1.55f;
	
	public const float COMPLEX_SQUAREMATCH_TIME = 0.18f;
	
	public const float SQUARE_EXPLODE_RECV_DELAY = 0.5f;
	
	public const float SNOW_BALL_EXPLODE_RECV_DELAY = 0.5f;
	
	public const float FLYMOB_RECV_DELAY = 0.35f;
	
	public const float MICEBOX_RECV_DELAY = 0.5f;
	
	public const float ANTIQUEBOX_RECV_DELAY = 0.35f;
	
	public const float FIREWORK_RECV_DELAY = 1.25f;
	
	public const float GIFT_GATHER_TIME = 0.15f;

	public const float SQUARE_STRIP_DELAY = 0.2f;
	
	public const float SPRAWL_JAM_INTERVAL = 0.1f;
	
	public const float STRIPED_EXPLODE_INTERVAL = 0.05f;
	
	public const float SQUARE_EXPLODE_TIME = 0.016666668f;
	
	public const float SQUARE_STRIP_EXPLODE_TIME = 0.016666668f;
	
	public const float BIG_SQUARE_EXPLODE_TIME = 0.016666668f;
	
	public const float COLOR_WITH_COLOR_INTERVAL = 0.03f;
	
	public const float COLOR_TRIGGER_INTERVAL = 0.2f;
	
	public const float COLOR_START_TRAIL_INTERVAL = 0.05f;
	
	public const float JAMMING_TIME_MAX_TRIGGER_INTERVAL = 0.7f;

	public const float JAMMING_TIME_MIN_TRIGGER_INTERVAL = 0.1f;
	
	public const float COLOR_TRAIL_FLY_TIME = 0.2f;
	
	public const float COLOR_EXPLODE_TIME = 0.2f;
	
	public const float COLOR_DELAY_TIME = 0.6f;
	
	public const float JAMMING_TIME_DURATION = 2.1f;
	
	public const float DYE_TRIGGER_INTERVAL = 0.05f;
	
	public const float DYE_BUBBLE_SPLASH_TIME = 0.5f;
	
	public const float DYE_EXPLODE_TIME = 0.2f;
	
	public const float DYE_DELAY_TIME = 0.1f;
	
	public const float FORM_BOMB_TIME = 0.167f;
	
	/// <summary>
	/// 水平移动时的初始速度
	/// </summary>
	public const float MOVE_SPEED = 3.3f;
	/// <summary>
	/// 水平移动时的最大速度
	/// </summary>
	public const float MOVE_SPEED_MAX = 18f;

	/// <summary>
	/// 水平移动时的加速度
	/// </summary>
	public const float MOVE_ACCELERATION = 28f;

	/// <summary>
	/// 移动到屏幕外时的加速度
	/// </summary>
	public const float MOVE_ACCELERATION_OUT_OF_VIEW = 8f;
	
	/// <summary>泡泡漂浮时候的速度</summary>
	public const float BUBBLE_MOVE_SPEED = 4f;

	/// <summary>喷泡泡时方块的运动时间</summary>
	public const float ANIM_BUBBLE_MOVE_TIME = 0.467f;

	/// <summary>传送带运动速度 </summary>
	public const float CONVEYOR_MOVE_SPEED = 6f;
	/// <summary>泡泡是否移动到指定位置的延迟（单次检查）</summary>
    public const float MOVE_END_CHECK_DELAY = 0.083333336f;

	/// <summary>
	/// 固有道具配置名
	/// </summary>
	public const string LEVEL_TUTOR_CONFIG_SPOON_NAME = "Spoon";
	
	/// <summary>
	/// 固有道具配置名
	/// </summary>
	public const string LEVEL_TUTOR_CONFIG_GLOVE_NAME = "Glove";
	
	/// <summary>
	/// 固有道具配置名
	/// </summary>
	public const string LEVEL_TUTOR_CONFIG_BROOM_NAME = "Broom";

    public const int TUTOR_ID_START_PROP_STRIP = 6;
	
	public const int TUTOR_ID_START_PROP_SQUARE = 7;

	public const int TUTOR_ID_START_PROP_COLOR = 8;
    

	// 道具相关常数
	public const float ITEM_FLY_TO_TARGET = 0.8f;

	public const float PROP_SPOON_TIME = 1.3f;

	public const float PROP_CROSS_TIME = 0.8f;
	
	public const float PROP_COLOR_TIME = 0.4f;

	public const float PROP_ADD_5_MOVES = 0.1f;

	public const float PROP_BROOM_TIME = 1.7f; //逻辑上减少0.5秒，表现上增加0.5秒

	public const float PROP_GLOVE_TIME = 0.85f;

    public const bool MATCH_TRIGGER_SIDEELIM = true;

    public const bool EXPLOSION_TRIGGER_SIDEELIM = true;

    public const bool DESTRUCT_TRIGGER_SIDEELIM = false;

    public const bool SPOON_TRIGGER_SIDEELIM = true;

    public const bool CRUSH_WHEN_ELIMINATED = true;

    public const bool CRUSH_WHEN_SIDEELIMED = false;

    // 展示move排序信息 
    public const bool DEBUG_MOVE_INFO = false;
    
    /// <summary>炸弹爆炸方块后多少秒爆炸（程序计算方块死亡和爆炸不在一瞬间） </summary>
    public const float BOMB_SQUARE_SECOND_DELAY = 0.3f;

	#endregion

	public bool enableTutor = true;

	public bool debugTutor;

	public const int OpenedMapZone = 2;

	public const int CrossBombArea = 2;
	
	public const int AVATAR_COUNT = 15;

	private Dictionary<int, LevelConfig> _levelsMap;

	public List<int> levelIdList {
		get {
			return _levelIdList;
		}
	}

	private List<int> _levelIdList;

	private Dictionary<int, LevelConfig> _sideLevelsMap;

	private LevelConfig[] bonusLevel;

	public const string CONFIG_ASSET_BUNDLE_NAME = "config.ab";
	
	private bool _useConfAB;
	
	public bool useConfAB {
		get {
			return _useConfAB;
		}
	}
	
	private int _groupID = -1;

	public int groupID {
		get {
			if (_groupID != -1) {
				return _groupID;
			}

			int num = CONF_VERSIONS.Length;
			_groupID = ReadLocalGroupId();
			if (_groupID < 0 || _groupID >= num) {
				string str = Tracker.Instance.TrackId.id;
				if (string.IsNullOrEmpty(str)) {
					_groupID = 0;
				} else {
					int num2 = 0;
					if (ReadLocalGrindId() == -1) {
						num2 = Convert.ToInt32((UInt64)Convert.ToUInt64(QuasaNor.Md5Sum(str).Substring(0, 16), 16) % 1000ul);
					} else {
						num2 = ReadLocalGrindId();
					}

					_groupID = GetIndexByProportion(num2, false);
				}
			}
			return _groupID;
		}
	}

	// 仿照原作的用比例分配的方式进行的abtest
	public int GetIndexByProportion(int idValue, bool isCheat) {
		if (!isCheat) {
			MTAnalytics.LogEventWithParameters("ab_tese_uid", new Dictionary<string,string> {
				{"id", idValue.ToString()}
			});
		}

		int groupId = 0;

		if (idValue < 0 || idValue > 999) {
			if (!isCheat) {
				MTAnalytics.LogEventWithParameters("ab_version_", new Dictionary<string,string> {
					{"version", "error"},
					{"id", idValue.ToString()}
				});
			}
			return 0;
		}

		Dictionary<int, string[]> groupRanges = new Dictionary<int, string[]>();

        for (int i = 0; i < ABTEST_PROPORTION_CONF.Length; i++) {
			string[] item = ABTEST_PROPORTION_CONF[i].Split('.');
			groupRanges.Add(i,item);
		}

		foreach (KeyValuePair<int, string[]> kvp in groupRanges) {
			for (int j = 0; j < kvp.Value.Length; j++) {
				if (((j + 1) % 2) == 1 && (idValue >= int.Parse(kvp.Value[j]) && idValue <= int.Parse(kvp.Value[j+1]))) {
					groupId = kvp.Key;
					return groupId;
				}
			}
		}

		return groupId;
	}


	private int _confVersion = -1;

	public int confVersion {
		get {
			if (_confVersion == -1) {
				_confVersion = CONF_VERSIONS[groupID];
				int max = -1;
				string path = null;
				if (ReadLocalGroupId() == -1) {
					string[] confFiles = null;
					if (Directory.Exists(_newConfRootPath)) {
						confFiles = Directory.GetFiles(_newConfRootPath, "*.dat");
					}
					if ((confFiles != null) && (confFiles.Length > 0)) {
						int fileVersion = -1;
						for (int i = 0, length = confFiles.Length; i < length; i++) {
							string fileName = Path.GetFileNameWithoutExtension(confFiles[i]);
							if (int.TryParse(fileName, out fileVersion) && (fileVersion > max)) { // 版本号大于上一个，就删除上一个，记录当前最大值和对应的路径
								if(path != null) {
									File.Delete(path);
								}
								max = fileVersion;
								path = confFiles[i];
							} else {
								File.Delete(confFiles[i]); // 版本存在问题
							}
						}
					}
				}

				if ((max != _confVersion) && ((max > _confVersion) || (Array.IndexOf(CONF_VERSIONS, max) != -1))) { // 服务器上的版本大于包内的就替换
					_confVersion = max;
					_confFilePath = path;
				} else {
					if(path != null) {
						File.Delete(path);
					}
					_confFilePath = Path.Combine(_packConfRootPath, ("config" + groupID) + ".dat");
				}
			}
			return _confVersion;
		}
	}

	public int ReadLocalGroupId() {
		string text = FileUtil.ReadAllText(Application.persistentDataPath + "/group.db", null, null); // 本地group存储文件为group.db
		if (text != null) {
			return Convert.ToInt32(text);
		}
		return -1;
	}

	public bool WriteLocalGroupId(int newGroupId) {
		return FileUtil.WriteAllText(Application.persistentDataPath + "/group.db", newGroupId.ToString(), null, null);
	}

	public int ReadLocalGrindId() {
		string text = FileUtil.ReadAllText(Application.persistentDataPath + "/grind.db", null, null); // 本地grind存储文件为grind.db
		if (text != null) {
			return Convert.ToInt32(text);
		}
		return -1;
	}
	
	public bool WriteLocalGrindId(int newGrindId) {
		return FileUtil.WriteAllText(Application.persistentDataPath + "/grind.db", newGrindId.ToString(), null, null);
	}


	public static Dictionary<string, MTJSONObject> GetConfigCompeleteScene(string confName) { // 所有全局调用该方法的地方都是为了获取配置中最外层的子集，这种情况下只取出最外层的对象
		MTJSONObject objCommonConfig = null;
		if (objCommonConfig == null) {
			return GameConfig.Instance.GetConfig(confName).dict;
		}
		return objCommonConfig.dict;
	}

	public static string GetEditorConfigPath(string configName) {
		return Application.dataPath + "/ConfCreator/Config/" + configName + ".conf";
	}

	public MTJSONObject GetConfig(string name) {
		string confFile = null;
		int offset = -1;
		if (_confRefDic.TryGetValue(name, out offset)) {
			confFile = _confFilePath;
		} else {
			if (_useConfAB && name.StartsWith("langConf", StringComparison.OrdinalIgnoreCase)) {
				return GetConfigFromAB(name);
			}
			if (_baseConfRefDic.TryGetValue(name, out offset)) {
				confFile = _baseConfFilePath;
			} else {
				MTDebug.LogErrorFormat("[GameConfig.GetConfig] Config {0} not exist!", name);
				return null;
			}
		}

		using (FileStream fs = File.OpenRead(confFile)) {
			fs.Seek(offset, SeekOrigin.Begin);
			byte[] buff4 = new byte[4];
			fs.Read(buff4, 0, buff4.Length);
			if (!BitConverter.IsLittleEndian) {
				Array.Reverse(buff4);
			}

			int len = BitConverter.ToInt32(buff4, 0);
			byte[] data = new byte[len];
			fs.Read(data, 0, len);
			return MTJSON.Deserialize(FileUtil.utf8NoBOM.GetString(new LZF().DecompressBytes(data, len)), true);
		}
	}

	private MTJSONObject GetConfigFromAB(string configName) {
		TextAsset textAsset = Singleton<AssetBundleManager>.Instance.LoadAsset<TextAsset>(configName, null);
		if (textAsset == null) {
			return null;
		}
		return MTJSON.Deserialize(textAsset.text, true);
	}

	public Dictionary<string, MTJSONObject> GetConfigDic(string confName) {
		MTJSONObject config = GetConfig(confName);
		if (config == null) {
			MTDebug.LogError("[GameConfig]GetConfigDic: Config is null. confName = " + confName);
			return null;
		}

		Dictionary<string, MTJSONObject> dic = config.dict;
		if (dic != null) {
			if (dic.Count != 1) {
				MTDebug.LogError("[GameConfig]GetConfigDic: Config Dic should has only one object. confName = " + confName);
				return null;
			}
			Dictionary<string, MTJSONObject>.Enumerator enumerator = dic.GetEnumerator();
			enumerator.MoveNext();
			dic = enumerator.Current.Value.dict;
			if (dic.Count == 0) {
				MTDebug.LogError("[GameConfig]GetConfigDic: Config Dic has no items. confName = " + confName);
				return null;
			}
		} else {
			MTDebug.LogError("[GameConfig]GetConfigDic: Config Dic is null. confName = " + confName);
			return null;
		}
		return dic;
	}


	private Dictionary<string, int> _confRefDic = new Dictionary<string, int>();

	private Dictionary<string, int> _baseConfRefDic = new Dictionary<string, int>();

	private GameConfig() {
	}
	
	public static bool IsChinaUser {
		get {
			return LangConfig.Current.IsSimplifiedChinese();
		}
	}
	
	public static bool IsLowMemoryDevice()
	{
		return !SupportASTCFormat() && UnityEngine.SystemInfo.graphicsMemorySize < 512;
	}
	
	public static bool SupportASTCFormat()
	{
		return SystemInfo.SupportsTextureFormat(TextureFormat.ASTC_RGBA_4x4);
	}
	
	public static string CurrABPolicy() 
	{
		if (IsLowMemoryDevice()) {
			return AB_SMALL_POLICY;
		} else {
			return AB_DEFAULT_POLICY;
		}	
	}

	public static string FormateString(string value, UserModel user = null) {
		if (!Application.isPlaying) {
			return value;
		}

		if (string.IsNullOrEmpty(value)) {
			return value;
		}

		if (user == null) {
			user = GameManager.Instance.User;
		}

        value.TrimStart();

		// 正则能力太弱，还是先硬搞吧
		string result = value.Replace("<P0>", UserModel.GetObjectName(PLAY_NAME_KEY, user));
		result = result.Replace("<C4>", UserModel.GetObjectName("C4", user));
		result = result.Replace("<C9>", UserModel.GetObjectName("C9", user));
		return result;
	}
	
	/// <summary>
	/// 获取building HP
	/// </summary>
	/// <returns>The M ax H.</returns>
	/// <param name="type">Type.</param>
	public static int GetMaxHP(AdditionType type) {
		switch (type) {
		case AdditionType.Tiles:
		case AdditionType.Cloud:
			return 3;
		case AdditionType.IceLayer:
			return 2;
		}
		
		return 1;
	}
	
	/// <summary>
	/// 获取item HP
	/// </summary>
	/// <returns>The M ax H.</returns>
	/// <param name="type">Type.</param>
	public static int GetMaxHP(ElementType type, int subType = 0) {
		switch (type) {
		case ElementType.Lawnmower:
			return 999;
		case ElementType.Table:
			return 8;
		case ElementType.Piano:
			return 8;
		case ElementType.Umbrella:
			return 7;
		case ElementType.Waffle:
			return 6;
		case ElementType.MiceBox:
			return 4;
		case ElementType.Treasure:
			return 5;
		case ElementType.Button:
			return 4;
		case ElementType.JamJar:
		case ElementType.PopcornBucket:
		case ElementType.BubbleNozzle:
		case ElementType.Statue:
		case ElementType.FireWork:
			return 3;
		case ElementType.Stone:
		case ElementType.Lamp:
		case ElementType.CuckooClock:
		case ElementType.FlyMob:
			return 2;
		case ElementType.AntiqueBox:
			return 5;
		case ElementType.Bomb:
			if (subType == (int)BombType.Cross) {
				return 8;
			}
			break;
		case ElementType.Door:
			return 5;
		case ElementType.CupCake:
			return 3;
		}
		
		return 1;
	}
	
	/// <summary>
	/// 获取Obstacle HP
	/// </summary>
	/// <returns>The M ax H.</returns>
	/// <param name="type">Type.</param>
	public static int GetMaxHP(ObstacleType type) {
		switch (type) {
		case ObstacleType.Pretzel:
		case ObstacleType.IceBlock:
			return 2;
		case ObstacleType.Container:
			return 5;
		case ObstacleType.Chain:
			return 99;
		}
		
		return 1;
	}
	
	/// <summary>
	/// 获取game cloner元素的spawn数量
	/// </summary>
	/// <returns>The spawn number.</returns>
	/// <param name="type">Type.</param>
	public static int GetSpawnNumber(ElementType type) {
		switch (type) {
		case ElementType.HoneyJar:
			return HONEYJAR_HONEY_COUNT;
		case ElementType.PopcornBucket:
		case ElementType.BubbleNozzle:
			return 3;
		case ElementType.JamJar:
			return 1;
		}
		
		return 0;
	}
	
	public static bool useCheatServer {
		get {
			return MTPlayerPrefs.GetInt("GameConfigUseCheatServer", 0) == 1;
		}
		
		set {
			MTPlayerPrefs.SetInt("GameConfigUseCheatServer", value ? 1 : 0);
		}
	}

	public static string ServerAssetsUrl {
		get {
			string url = "http://abstatic.example/" + APP_ID;
			url += useCheatServer ? "/test/" : "/production/";
			url += platform + "/";
			return url;
		}
	}
	
	public static string platform {
		get {
			string result = "null";
#if UNITY_ANDROID
			result = "Android";
#elif UNITY_IPHONE
			result = "ios";
#endif
			return result;
		}
	}
	
	private string _newConfRootPath;

	private string _packConfRootPath;

	private string _confFilePath;
	
	private string _baseConfFilePath;
	
	public delegate void OnLoadComplete();
	public event OnLoadComplete LoadComplete;
	
	private bool _isLoaded = false;
	private bool _isUpdated = false;
	
	public const string NAME_BEACH_LEVEL = "BeachLevel";

	public static float DIR_INTERVAL = 20f;
	public static float HINT_INTERVAL = 5f;
    public static int HOP_TYPE = 0;
	
	private void Awake() {
		_newConfRootPath = Path.Combine(Application.persistentDataPath, "Config"); // 写入路径，服务器上获取下来的配置都放在该路径下
		_packConfRootPath = Application.streamingAssetsPath; // 包内资源路径，这里用于获取包内的配置
		if (!Directory.Exists(_packConfRootPath)) { // 用于备用，发布时streamingAsset为空，就需要自行创建读取的文件夹
			_packConfRootPath = Path.Combine(Application.persistentDataPath, "PackConfig/" + QuasaNor.Md5Sum(BUILD_TAG));
		}
	}
	
	public void Load() {
		if (!_isLoaded) {
			_isLoaded = true;
			StartCoroutine(LoadConfig());
		}
	}

	private IEnumerator LoadConfig() {
		if (_confFilePath == null) {
			_confVersion = confVersion;
		}

		bool loadSucc = true;
		_useConfAB = !Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, new string[] { CONFIG_ASSET_BUNDLE_NAME });
		if (!_useConfAB) {
			EventManager.RegisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnDownloadConfigABCompleted);
		}

		_baseConfFilePath = Path.Combine(_packConfRootPath, "config0.dat"); // 包内配置
		if (!File.Exists(_baseConfFilePath)) { // 包内不存在config0.dat，则在该路径下创建文件夹
			var streamingAssetsPathParentPath = Directory.GetParent(_packConfRootPath).FullName;
			if (Directory.Exists(streamingAssetsPathParentPath)) { // 文件夹存在就递归删除？
				Directory.Delete(streamingAssetsPathParentPath, true);
			}
			Directory.CreateDirectory(_packConfRootPath);
		}

		do {
			yield return null;
			loadSucc = true;
			for (int i = 0; i < CONF_VERSIONS.Length; i++) { // 遍历配置文件列表，获取不存在的
				string confFileName = "config" + i + ".dat";
				string confFileTo = Path.Combine(_packConfRootPath, confFileName);

				if (File.Exists(confFileTo)) {
					continue;
				}
				
				string confFileFrom = Path.Combine(Application.streamingAssetsPath, confFileName);
				string confFileFromURL = AssetManager.GetFileURL(confFileFrom); // 获取config.dat的路径
				using (WWW www = new WWW(confFileFromURL)) {
					yield return www;
					if (!string.IsNullOrEmpty(www.error) || !FileUtil.SafeWriteAllBytes(confFileTo, www.bytes, null)) {
						loadSucc = false;
					}
				}
				yield return null;
				if (!File.Exists(confFileTo)) {
					loadSucc = false;
				}
			}
		} while (!loadSucc); // 循环处理config数据，直到successful

		if (loadSucc) {
			InitConfRefDic(_baseConfFilePath, _baseConfRefDic);
			yield return null;
			if (_confFilePath != _baseConfFilePath) {
				InitConfRefDic(_confFilePath, _confRefDic);
				yield return null;
			}
			// 再做后续工作
			CommonConfig.Instance.Init();
			yield return null;
			LevelSetConfig.Current.Init();
			yield return null;
			ParseLevels(GetConfig("levels"));
			yield return null;
			GameIAPConfig.Instance.Init();
			yield return null;
			GameShopIAPConfig.Instance.Init();
			yield return null;
			GoodNeighbourIAPConfig.Instance.Init();
			yield return null;
			LangConfig.Current.Init(false);
			yield return null;
			PropConfig.Current.Init();
			yield return null;
			HopDailyBonusConfig.Current.Init();
			yield return null;
			TaskConfig.Current.Init(false);
			yield return null;
			TalkConfig.Current.Init();
			yield return null;
			SkinConfig.Current.Init(false);
			yield return null;
			MapPointConfig.Current.Init(false);
			yield return null;
			ClickFeedbackConfig.Current.Init();
			yield return null;
			CloseupConfig.Current.Init();
			yield return null;
			CharactorConfig.Current.Init(false);
			yield return null;
			CharactorMoveAnimConfig.Current.Init(false);
			yield return null;
			MapObjectConfig.Current.Init(false);
			yield return null;
			CharactorModelPath.Current.Init();
			yield return null;
			EventConfig.Current.Init(false);
			yield return null;
			LevelSupplyConfig.Current.Init();
			yield return null;
			ObjectNameConfig.Current.Init();
			yield return null;
			HouseWishTreeConfig.Current.Init();
			yield return null;
			IslandWishTreeConfig.Current.Init();
			yield return null;
			DowntownWishTreeConfig.Current.Init();
			yield return null;
			FeedbackConfig.Current.Init(false);
			yield return null;
			AreaConfig.Current.Init(false);
			yield return null;
			LocalMailsConfig.Instance.Init(false);
			yield return null;
			AddMovesConfig.Instance.Init();
			yield return null;
			CharacterInfoConfig.Current.Init();
			yield return null;
			BonusDataManager.Instance.Init();
			yield return null;
			SwearWordsConfig.Current.Init();
			yield return null;
			AnimSoundConfig.Instance.Init();
			yield return null;
			BalloonActivityConfig.Current.Init();
			yield return null;
			LevelVideoTutorialConfig.Current.Init();
			yield return null;
			BeachActivityConfig.Current.Init();
			yield return null;
			ToyCarActivityConfig.Current.Init();
			yield return null;
			BakeActivityConfig.Current.Init();
			yield return null;
			HalloweenActivityConfig.Current.Init();
			yield return null;
			MapConfig.Current.Init();
			yield return null;
			BoardGameActivityConfig.Current.Init();
			yield return null;
			ChristmasLoginConfig.Instance.Init();
			yield return null;
			ChristmasLoginCommonConfig.Current.Init();
			yield return null;
			PlantConfig.Instance.Init();
			yield return null;
			SnowBallActivityConfig.Instance.Init();
			yield return null;
			TimeLimitedDecorActivityHouseConf.Instance.Init();
			yield return null;
			TimeLimitedDecorActivityObjConf.Instance.Init();
			yield return null;
			TimeLimitedDecorActivityCommonConf.Instance.Init();
			yield return null;
			TimeLimitedDecorActivityCutsceneConf.Instance.Init();
			yield return null;
			TimeLimitedDecorActivityFeedbackConf.Current.Init();
			yield return null;
			ActivityCommonConfig.Instance.Init();
			yield return null;
			GuitarStreakConfig.Instance.Init();
			yield return null;
			LuckyStreakConfig.Instance.Init();
			yield return null;
			IcecreamConfig.Instance.Init();
			yield return null;
			SaveMoneyConfig.Instance.Init();
			yield return null;
			ValentineSaleConfig.Instance.Init();
			yield return null;
			SpringTreeConf.Instance.Init();
			yield return null;
			SpringTreeCutsceneConf.Instance.Init();
			yield return null;
			SpringSaleCutsceneConf.Instance.Init();
			yield return null;
			SpringTreeWaterCutsceneConf.Instance.Init();
			yield return null;
			SpringTreeMaskObjConf.Instance.Init();
			yield return null;
			HardLevelConfig.Instance.Init();
			yield return null;
			PromotionCommonConf.Instance.Init();
			yield return null;
			AnimalBallActivityConfig.Instance.Init();
			yield return null;
			JuicerActivityConfig.Current.Init();
			yield return null;
			NewNeighbourSaleConf.Instance.Init();
			yield return null;
			MonkeyBoxSaleConfig.Instance.Init();
			yield return null;
			LevelDiffControlConfig.current.Init();
			yield return null;
			TutorManager.Instance.InitConfig();
			yield return null;
			AnimatorTransitionsConfig.Instance.Init(false);
			yield return null;
			AnimatorDownloadConfig.Instance.Init(false);
			yield return null;
			DailyWinActivityConfig.Instance.Init();
			yield return null;
			CharactorSkinConfig.Instance.Init(false);
			yield return null;
			OpenPresentConfig.Instance.Init();
			yield return null;
			LevelSoftGuideConfig.Instance.Init();
			if (LoadComplete != null) {
				LoadComplete();
			}
		}
	}
	
	private void OnDownloadConfigABCompleted(AssetInfo assetInfo) {
		if (assetInfo.name != CONFIG_ASSET_BUNDLE_NAME) {
			return;
		}
		
		_useConfAB = !Singleton<AssetBundleManager>.Instance.HasMissingAssets(true, new string[] { CONFIG_ASSET_BUNDLE_NAME });
		if (!_useConfAB) {
			MTDebug.LogErrorFormat("{0} download completed, but cannot be loaded!", CONFIG_ASSET_BUNDLE_NAME);
			return;
		}
		
		EventManager.UnregisterEvent<AssetInfo>("AssetBundleManager.DownloadMissingAssetComplete", OnDownloadConfigABCompleted);
		LangConfig.Current.Init(true);
	}
	
	private void InitConfRefDic(string confFile, Dictionary<string, int> confRefDic) { // 遍历一遍配置文件，记录每个配置的位置
		using (FileStream fs = File.OpenRead(confFile)) {
			int len, offset;
			byte[] buff = new byte[256];
			string confName = String.Empty;
			byte[] buff4 = new byte[4];
			while ((len = fs.ReadByte()) > 0) {
				fs.Read(buff, 0, len);
				confName = FileUtil.utf8NoBOM.GetString(buff, 0, len);
				fs.Read(buff4, 0, buff4.Length);
				if (!BitConverter.IsLittleEndian) {
					Array.Reverse(buff4);
				}
				
				offset = BitConverter.ToInt32(buff4, 0);
				confRefDic.Add(confName, (int)fs.Position - 4);
				fs.Seek(offset, SeekOrigin.Current);
			}
		}
	}

	/// <summary>
	/// 检测服务器是否有新配置
	/// </summary>
	public void CheckUpdate() {
		if (!_isUpdated) {
			_isUpdated = true;
			StartCoroutine(UpdateFromServer());
		}
	}
	
	private IEnumerator UpdateFromServer() { // 该方法完成两件事：检测服务器是否有新配置，有新配置就下下来并做替换
		UserModel user = GameManager.Instance.User;
		
		int client = 0;
		#if UNITY_ANDROID
		client = 2;
		#elif UNITY_IPHONE
		client = (int)ClientCodeKeys.IOS;
		#endif
		
		string jsonStr = MTJSON.Serialize(new Dictionary<string, object>() {
			{ "appId", APP_ID },
			{ "app", APP_VERSION_NAME },
			{ "uid", user.devId },
			{ "client", client },
			{ "binVersion", APP_VERSION },
			{ "confVersion", confVersion },
			{ "level", user.CurrMaxLevel },
			{ "installTime", user.InstallTime }
		}, true, false);
		
		byte[] postDataBytes = FileUtil.utf8NoBOM.GetBytes(jsonStr);
		Dictionary<string, string> headers = new Dictionary<string, string>();
		headers["sign"] = QuasaNor.Md5Sum(jsonStr + APP_KEY);
		headers["Content-Type"] = "application/json";
		string errStr = null;
		using (var verLoader = new WWW(useCheatServer ? VERSION_SERVICE_CHEAT : VERSION_SERVICE, postDataBytes, headers)) { // 将当前客户端状态发送到该网址
			yield return verLoader;

			if (string.IsNullOrEmpty(verLoader.error)) {
				string verStr = verLoader.text;
				MTJSONObject verJSON = MTJSON.Deserialize(verStr, true);
				if ((verJSON != null) && (verJSON["components"] != null) && (verJSON["version"] != null)) {
					int newConfVersion = verJSON["version"].i; // 解析最外一层的version，决定是否需要更新
					verJSON = MTJSON.Deserialize(verJSON["components"].s, true);
					verJSON = verJSON[0];
					string newConfURL = verJSON["url"].s; // 解析内侧的URL，最终数据下载的地址
					if (newConfVersion != confVersion) {
						if ((newConfVersion > confVersion) || Array.IndexOf(CONF_VERSIONS, newConfVersion) != -1) { // 当前列表中存在，或者线上版本大于当前版本，都要下数据刷新
							if (!string.IsNullOrEmpty(newConfURL)) {
								using (WWW confLoader = new WWW(newConfURL)) { // confLoader.text直接获取的是encrypted数据，还需要再处理一下，得到加密后的内容(所以在FileUtil.ReadAllText里首先还是要解密)
									yield return confLoader;
									if (string.IsNullOrEmpty(confLoader.error)) {
										byte[]  newMD5Data = null;
										newMD5Data = confLoader.bytes; // 那么直接使用bytes数据

										if (!Directory.Exists(_newConfRootPath)) { // 从url获得的数据需要放在外部的Config文件夹下
											Directory.CreateDirectory(_newConfRootPath);
										}
										string tempFile = Path.Combine(_newConfRootPath, "temp.dat");
										FileUtil.WriteAllBytes(tempFile, newMD5Data, null);
										FileUtil.RenameFile(tempFile, newConfVersion + ".dat");
									} else {
										errStr = confLoader.error;
									}
								}
							}
						}
					}
				} else {
					errStr = "Invalid version data.\n" + verStr;
				}
			} else {
				errStr = verLoader.error;
			}
		}

		if (errStr != null) {
			_isUpdated = false;
		}
	}
    
	#region 常量定义 
	/// <summary>
	/// 道具解锁检测 起始道具有多种类型，因此需要判断（官方解锁方式）
	/// </summary>
	/// <returns><c>true</c> if this instance is start prop unlock the specified curType curLv; otherwise, <c>false</c>.</returns>
	/// <param name="curType">Current type.</param>
	/// <param name="curLv">Current lv.</param>
	public bool IsStartPropUnlock(StartPropType curType, int curLv) {
		return PropConfig.Current.IsPropUnlock(curType, GameManager.Instance.User.CurrMaxLevel);
	}


	public void ParseLevels(MTJSONObject json) {
		var jsonDict = json.dict;
		_levelsMap = new Dictionary<int, LevelConfig>();
		_levelIdList = new List<int> ();
		var jsonList = jsonDict ["levels"].list;
		var bonusLevelSets = new List<LevelConfig> ();
		for (int i = 0, count = jsonList.Count; i < count; i++) {
			var level = new LevelConfig(jsonList[i].dict);
			if (level.id > 110000) { // drop id是从110001开始的？
				if (_sideLevelsMap == null) {
					_sideLevelsMap = new Dictionary<int, LevelConfig>();
				}
				_sideLevelsMap.Add(level.id, level);
			} else if (level.id > 100000 && level.id <= 110000) { // 这些id的关卡对应bonus levels的？
				bonusLevelSets.Add (level);
			} else if (level.id <= LevelSetConfig.Current.MaxOpenedLevel) {
				_levelsMap.Add(level.id, level);
				_levelIdList.Add(level.id);
			}
		}
		bonusLevel = bonusLevelSets.ToArray ();
		_levelIdList.Sort();
	}

	public LevelConfig GetLevel(int level) {
		if (_levelsMap != null && _levelsMap.ContainsKey(level)) {
			return _levelsMap[level];
		}
		if (_sideLevelsMap != null && _sideLevelsMap.ContainsKey(level)) { // 这里sideLevel暂时主要用来获取棋盘数据
			return _sideLevelsMap[level];
		}
		if (bonusLevel != null) {
			for (int i = bonusLevel.Length - 1; i >= 0; i--) {
				if (bonusLevel[i].id == level) {
					return bonusLevel[i];
				}
			}
		}
		return null;
	}

	public LevelConfig[] GetBonusLevelList() {
		return bonusLevel;
	}
	
	public string GetSpineElementResName() { // 用于飞道具到指定位置
		return "Level/Elements/SpineElements";
	}
    #endregion 常量定义

	/// <summary>
	/// 获取巫师棒的爆炸类型
	/// </summary>
	/// <returns></returns>
	/// <param name="type"></param>
    public static BombType GetBombType(AutoStartPropType type) {
        switch (type) {
            case AutoStartPropType.ColorBomb:
                return BombType.Color;
            case AutoStartPropType.Line_H:
                return BombType.Horizontal;
            case AutoStartPropType.Line_V:
                return BombType.Vertical;
            case AutoStartPropType.Square:
                return BombType.Cross;
            default:
                return BombType.None;
        }
    }

	// 获取随机数index对应的炸弹
	public static BombType GetRandomBombBaseIndex(int index) {
	   switch (index) {
           case 0:
               return BombType.Color;
           case 1:
               return BombType.Horizontal;
           case 2:
               return BombType.Vertical;
		   case 3:
			   return BombType.Square;
		   case 4:
			   return BombType.Cross;
           default:
               return BombType.None;
       }
	}

	public static string CorrectCharactorName(string charactorName) {
		if (charactorName.StartsWith(NAME_BEACH_LEVEL)) {
			return charactorName.Replace(NAME_BEACH_LEVEL, string.Empty);
		}
		return charactorName;
	}

	//通过道具类型获取tutor的id
    public static int GetTutorIdStartProp(StartPropType type) {
	    switch (type) {
	        case StartPropType.Stripe:
	            return TUTOR_ID_START_PROP_STRIP;
	        case StartPropType.Square:
	            return TUTOR_ID_START_PROP_SQUARE;
	        case StartPropType.ColorBomb:
	            return TUTOR_ID_START_PROP_COLOR;
            default:
                return -1;
	    }
	}
}
