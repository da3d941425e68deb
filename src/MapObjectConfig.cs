/*
 * Holds one MapObjectItem per prefab id in a lazily created singleton. Init parses the
 * "ObjectConfig" JSON into these items, reading it either from an editor file path or from
 * GameConfig's scene config. Other code looks items up by key, enumerates the keys, and builds one
 * pool entry for each item that has an area id. Item special-active counters are raised or lowered
 * in batches, and each batch broadcasts the set of matched keys through EventManager. Until Init
 * runs, lookups find nothing, and each later Init discards every earlier item.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;

public class MapObjectConfig
{
	/// <summary>
	/// Event name raised by both special-count methods; its payload is the HashSet of keys that
	/// were found.
	/// </summary>
	public static string ITEMS_SPECIAL_ACTIVCE_COUNT_CHANGE = "MapObjectConfigSpecialActiveCountItemsChange";

	static MapObjectConfig _instance;
	Dictionary<string, MapObjectItem> _items = new Dictionary<string, MapObjectItem>();
	public static MapObjectConfig Current {
		get {
			if (_instance == null) {
				_instance = new MapObjectConfig ();
			}
			return _instance;
		}
	}
	/// <summary>
	/// Scratch set shared by both count methods. Listeners receive this same instance, so the next
	/// call replaces its contents.
	/// </summary>
	HashSet<string> _temHashSet = new HashSet<string> ();
	/// <summary>
	/// Increments specialActiveCount once per occurrence of a known key and skips unknown keys. A
	/// key given twice is counted twice but appears only once in the event set. The event fires
	/// even when no key matched, carrying an empty set.
	/// </summary>
	public void AddItemsSpecialActiveCount(string[] itemKeys){
		_temHashSet.Clear ();
		foreach (var key in itemKeys) {
			var item = GetItem (key);
			if (item != null) {
				_temHashSet.Add (key);
				item.specialActiveCount++;
			}
		}
		EventManager.ExecuteEvent<HashSet<string>> (ITEMS_SPECIAL_ACTIVCE_COUNT_CHANGE, _temHashSet);
	}
	/// <summary>
	/// Mirror of AddItemsSpecialActiveCount. The counter is decremented with no lower bound applied
	/// here.
	/// </summary>
	public void RemoveItemsSpecialActiveCount(string[] itemKeys){
		_temHashSet.Clear ();
		foreach (var key in itemKeys) {
			var item = GetItem (key);
			if (item != null) {
				_temHashSet.Add (key);
				item.specialActiveCount--;
			}
		}
		EventManager.ExecuteEvent<HashSet<string>> (ITEMS_SPECIAL_ACTIVCE_COUNT_CHANGE, _temHashSet);
	}
	public List<GameObjectPoolManager.PoolObjConfig> GetObjectPoolObjConfigs ()
	{
		// The current user decides each item's skin, and so the asset path that gets pooled.
		var userModel = GameManager.Instance.User;
		List<GameObjectPoolManager.PoolObjConfig> result = new List<GameObjectPoolManager.PoolObjConfig> ();
		foreach (var item in _items) {
			// Items with an empty areaId get no pool entry; each other item asks for one instance
			// loaded from an asset bundle.
			if (!string.IsNullOrEmpty (item.Value.areaId)) {
				var objConfig = new GameObjectPoolManager.PoolObjConfig ();
				objConfig.path = item.Value.SkinPath (item.Value.Skin (userModel));
				objConfig.countConfig = 1;
				objConfig.countReal = 1;
				objConfig.resource = PoolObjectResource.AssetsBundle;
				result.Add (objConfig);
			}
		}
		return result;
	}

	public Dictionary<string, MapObjectItem>.KeyCollection GetItemKeys() {
		return _items.Keys;
	}

	/// <summary>
	/// Returns null for an absent key instead of throwing as the indexer would.
	/// </summary>
	public MapObjectItem GetItem(string key) {
		if (_items.ContainsKey (key))
			return _items [key];
		return null;
	}

	/// <summary>
	/// Private, so the Current property is the only way to get an instance.
	/// </summary>
	private MapObjectConfig (){}

	public void Init (bool loadFormConfFile = false) {
		_items.Clear ();
		string configKey = "ObjectConfig";
		Dictionary<string, MTJSONObject> configsDic = null;
		// With the flag set, the JSON is read from the editor config path and parsed; otherwise
		// the scene config supplies the dictionary.
		if (loadFormConfFile) {
			string path = GameConfig.GetEditorConfigPath (configKey);
			MTJSONObject mtjsonObject = MTJSON.Deserialize (FileUtil.ReadAllText (path), true);
			configsDic = mtjsonObject.dict;
		} else {
			configsDic = GameConfig.GetConfigCompeleteScene (configKey);
		}
		if (configsDic != null) {
			// Only the entry the enumerator yields first is used; any extra entries are reported
			// and then ignored.
			if (configsDic.Count != 1)
				MTDebug.LogError ("[MapObjectConfig] Init ObjectConfig should has only one object.");
			
			IEnumerator<KeyValuePair<string, MTJSONObject>> objectsIt = configsDic.GetEnumerator ();
			objectsIt.MoveNext ();
			// That entry's value is itself a dictionary keyed by prefab id, with one config object
			// per item.
			Dictionary<string, MTJSONObject> objectsDic = objectsIt.Current.Value.dict;
			if (objectsDic.Count > 0) {
				objectsIt = objectsDic.GetEnumerator ();
				while (objectsIt.MoveNext ()) {
					//Prefab id
					string key = objectsIt.Current.Key;
					MTJSONObject obj = objectsIt.Current.Value;

					MapObjectItem item = new MapObjectItem (key);
					item.special = obj.GetBool ("special");

					// Each element of "active" becomes one inner list: a nested JSON list
					// contributes all its strings, and a plain value contributes one. For example,
					// ["a", ["b","c"]] yields [[a],[b,c]].
					for (int i = 0; i < obj ["active"].count; i++) {
						item.activeTasks.Add (new List<string> ());
						if (obj ["active"].Get (i).isList) {
							List<MTJSONObject> taskObjs = obj ["active"].Get (i).list;
							for (int j = 0; j < taskObjs.Count; j++)
								item.activeTasks[i].Add (taskObjs [j].s);
						} else
							item.activeTasks [i].Add (obj ["active"].Get (i).s);
					}
					// "show" and "hide" are flat string lists expected to have equal length, which
					// the check below reports on.
					for (int v = 0; v < obj ["show"].count; v++)
						item.showTasks.Add (obj ["show"].Get (v).s);
					for (int h = 0; h < obj ["hide"].count; h++)
						item.hideTasks.Add (obj ["hide"].Get (h).s);
					
					item.areaId = obj.GetString ("areaId", string.Empty);
					item.skinId = obj.GetString ("skinId", string.Empty);
					item.clickAnim = obj.GetString ("clickAnim", string.Empty);
					item.clickPointId = obj.GetString ("clickPoint", string.Empty);
					item.clickSound = obj.GetString ("clickSound", string.Empty);
					item.skinAnim = obj.GetString ("skinAnim", string.Empty);
					// Only the integer 1 sets the flag; a missing key or any other value gives
					// false.
					item.isNoumenonObj = obj.GetInt ("noumenonObj", 0) == 1;

					if(item.showTasks.Count != item.hideTasks.Count)
						MTDebug.LogError ("[MapObjectConfig] Init item.showTasks.Count != item.hideTasks.Count. item = " + item.ToString());
					
					// The item is stored even when the show/hide length check above logged an
					// error.
					_items.Add (key, item);
				}
			}
			else
				MTDebug.LogError ("[MapObjectConfig] Init ObjectConfig has no items.");
		} else
			MTDebug.LogError ("[MapObjectConfig] Init ObjectConfig is null");
	}

	public void DebugInfo() {
		IEnumerator<KeyValuePair<string, MapObjectItem>> itemsIt = _items.GetEnumerator ();
		while (itemsIt.MoveNext ()) {
		}
	}
}
