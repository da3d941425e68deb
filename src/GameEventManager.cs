/*
 * Keeps the set of event ids the player has opened and reacts to changes in the Christmas event's
 * state. One instance lives on a persistent GameObject created on first access. Awake registers it
 * for Christmas state changes and OnDestroy unregisters it. Server event data ends the Christmas
 * event when its uid is missing, and resuming the app on the map scene refreshes that event's
 * state. The opened-id list round-trips through SerializeToJson and DeserializeFromJson under the
 * "openedEvents" key.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

public class GameEventManager : MonoBehaviour {

    static GameEventManager _instance;

    /// <summary>
    /// The getter creates the holder GameObject on first access. AddComponent runs Awake at once,
    /// and Awake sets _instance, so the getter returns the new component. DontDestroyOnLoad keeps
    /// it across scene loads.
    /// </summary>
    public static GameEventManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("GameEventManager");
                go.AddComponent<GameEventManager>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }

    public bool isSyncing;

    public int lastSyncTime = -1;

    public List<int> openedEvents = new List<int>();
    
    void Awake()
    {
        // Any instance that wakes takes the singleton slot, including one placed in a scene.
        _instance = this;

        QuabeRex.EventManager.RegisterEvent<ChristmasModel.State,ChristmasModel.State>("CHRISTMAS_STATE_CHANGED",ChristmasStateChanged);
    }
    
    void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent<ChristmasModel.State,ChristmasModel.State>("CHRISTMAS_STATE_CHANGED",ChristmasStateChanged);
    }
    
    /// <summary>
    /// Only the move into TimeOver matters and the previous state is ignored. The box check runs
    /// only while the map scene is active.
    /// </summary>
    void ChristmasStateChanged(ChristmasModel.State preState,ChristmasModel.State state)
    {
        if(state == ChristmasModel.State.TimeOver)
        {
            if(QuabeRex.Singleton<GameManager>.Instance != null && QuabeRex.Singleton<GameManager>.Instance.isMapScene())
            {
                QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.CheckAutoShowBox();
            }
        }
    }
    
    void Update()
    {
        if(QuabeRex.Singleton<GameManager>.Instance != null)
        {
            
        }
    }

    public void TryAddOpenedEvents(int id)
    {
        if (!openedEvents.Contains(id))
        {
            openedEvents.Add(id);
        }
    }

    public void Reset()
    {
        openedEvents = new List<int>();
    }
    
    /// <summary>
    /// The Christmas event counts as live when it has event data and a state other than None or
    /// Over. A live event is set to Over when its uid is absent from the server list, so an empty
    /// array ends it. serverEventData must not be null.
    /// </summary>
    public void UpdateEventsBaseOnServerData(GameEventData[] serverEventData)
    {
        ChristmasModel christmasModel = null;
        //检测圣诞活动
        if (QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.eventData != null
            && QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.state != ChristmasModel.State.None
            && QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.state != ChristmasModel.State.Over)
        {
            christmasModel = QuabeRex.Singleton<GameManager>.Instance.User.christmasModel;
            
            bool ishas = false;
            for(int j = 0; j < serverEventData.Length; j++)
            {
                if(christmasModel.eventData.uid == serverEventData[j].uid)
                {
                    ishas = true;
                    break;
                }
            }
            
            if (!ishas)
            {
                QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.state = ChristmasModel.State.Over;
            }
        }
        
        for(int i = 0; i < serverEventData.Length; i++)
        {
            int id = serverEventData[i].uid;
            if (openedEvents.Contains(id))
                continue;
        }
    }
    
    
    void OnApplicationPause(bool pause)
    {
        // This runs only on resume, not on pause. The state is refreshed before the box check so
        // that the check sees the current state.
        if (!pause && GameManager.Instance != null && GameManager.Instance.isMapScene())
        {
            QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.RefreshState();
            QuabeRex.Singleton<GameManager>.Instance.User.christmasModel.CheckAutoShowBox();
        }
    }
    
    public void DeserializeFromJson(MTJSONObject curJson, UserDataDeserializeType type)
    {
        if (curJson == null)
            return;
        
        // If the key is missing or not a list, openedEvents is left as it is rather than cleared.
        MTJSONObject eventIDJson = curJson.Get("openedEvents");
        if (eventIDJson != null && eventIDJson.isList)
        {
            List<MTJSONObject> tempList = eventIDJson.list;
            openedEvents = new List<int>();
            for (int i = 0; i < tempList.Count; i++)
            {
                openedEvents.Add(tempList[i].i);
            }
        }
    }

    /// <summary>
    /// Produces a dictionary whose "openedEvents" list holds the ids, the shape DeserializeFromJson
    /// reads back.
    /// </summary>
    public MTJSONObject SerializeToJson()
    {
        MTJSONObject idsJson = MTJSONObject.CreateDict();
        
        MTJSONObject openedEventsJson = MTJSONObject.CreateList();
        foreach(int opendId in openedEvents)
        {
            openedEventsJson.Add(opendId);
        }
        idsJson.Set("openedEvents",openedEventsJson);
        return idsJson;
    }
}
