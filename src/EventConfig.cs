/*
 * Loads event definitions into a singleton list and answers which events a completed task may
 * trigger. Init reads either an editor JSON file or the scene config, takes the first top-level
 * object and turns each child into an EventConfigItem holding its condition tasks and unlock
 * lists.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

[System.Serializable]
public class EventConfigItem {
	public string id;
	public string[] unlockCharactors;
	public string[] unlockFacts;
	public List<string> conditions = new List<string>();

	public EventConfigItem(string id_) {
		id = id_;
	}
}

public class EventConfig {
    #region Property
   
    static EventConfig _instance;
   
    #endregion

    #region Data
	List<EventConfigItem> _items = new List<EventConfigItem>();
    #endregion

    #region Constructor

    EventConfig() {
        
    }

	public List<EventConfigItem> Items {
		get { return _items; }
	}
    #endregion

    #region Public Method

    public static EventConfig Current {
        get {
            if (_instance == null) {
                _instance = new EventConfig();
            }
            return _instance;
        }
    }

	/// <summary>
	/// Returns every event that lists the task among its conditions, in list order; an event
	/// qualifies here even when its other conditions are unmet.
	/// </summary>
	public List<EventConfigItem> GetAllEventsMayTriggerdBy(string task)
	{
		return _items.FindAll(item => item.conditions.Contains(task));
	}

	/// <summary>
	/// Returns the first item with this id, or null when none matches.
	/// </summary>
	public EventConfigItem GetConfigItem(string id)
	{
		return _items.Find(item => item.id == id);
	}


	/// <summary>
	/// Clears existing items first, so a second call replaces the list rather than appending to it.
	/// </summary>
	public void Init(bool loadFormConfFile = false)
	{
		_items.Clear();

		const string configName = "EventConfig";

		Dictionary<string, MTJSONObject> data = null;

		if (loadFormConfFile)
		{
			string editorPath = GameConfig.GetEditorConfigPath(configName);
			
			string jsonStr = FileUtil.ReadAllText(editorPath);

			var json = MTJSON.Deserialize(jsonStr, true);

			data = json.dict;
		}
		
		else
		{
			data = GameConfig.GetConfigCompeleteScene(configName); 	
		}

			
			var elem = data.GetEnumerator();
			
			elem.MoveNext();
			
			var infos = elem.Current.Value.dict;
			
			elem = infos.GetEnumerator();
			while (elem.MoveNext())
			{
				var key = elem.Current.Key;
				var info = elem.Current.Value;

				var item = new EventConfigItem(key);

				for (int i = 0; i < info["conditions"].count; i++)
				{
					item.conditions.Add(info["conditions"].Get(i).s);
				}
				
				// The item is added before its unlock arrays are filled; both arrays end up
				// non-null, and empty when the config list is empty.
				_items.Add(item);
				
				var charactorList = info["unLockCharactor"].list;
				if (charactorList.Count > 0)
				{
					item.unlockCharactors = new string[charactorList.Count];
					for (int i = 0; i < charactorList.Count; i++)
					{
						item.unlockCharactors[i] = charactorList[i].s;
					}
				}
				else
				{
					item.unlockCharactors = new string[0];
				}
				

				var facts = info["unLockFunFact"].list;
				if (facts.Count > 0)
				{
					item.unlockFacts = new string[facts.Count];
					for (int i = 0; i < facts.Count; i++)
					{
						item.unlockFacts[i] = facts[i].s;
					}
				}	
				else
				{
					item.unlockFacts = new string[0];
				}
			}
	}
	#endregion
}
