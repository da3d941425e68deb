namespace QuabeRex.Utils
{
    /// <summary>A live game event as the server lists it: its id and the cutscene that unlocks its map objects.</summary>
    [System.Serializable]
    public class GameEventData
    {
        public int uid;
        public string unlockCutsceneId;
    }
}
