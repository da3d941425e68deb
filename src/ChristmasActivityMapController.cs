/*
 * Controller for the Christmas activity on the map scene, exposed through the static Current while
 * alive. On Awake it registers for the before-map-entry, character-loaded and cutscene-finished
 * events, and OnDestroy unregisters those same three. Before the map entry animation it broadcasts
 * the activity progress, requests hiding top objects when the login activity can update progress,
 * and reapplies character skins while the Christmas over cutscene has not played. A finished
 * cutscene reapplies skins under that same condition. RecoverCharactorSkin resets the listed
 * characters to skin 0.
 */
using CinemaDirector;
using UnityEngine;
using QuabeRex;

public class ChristmasActivityMapController : MonoBehaviour
{
    public const string CHRISTMAS_PROGRESS_CHAGNE = "CHRISTMAS_PROGRESS_CHAGNE_EVENT";
    public const string SHOW_CHRISTMAS_SKIN = "SHOW_CHRISTMAS_SKIN_EVENT";
    public const string CHRISTMAS_OVER_CUTSCENE = "CHRISTMAS_OVER_CUTSCENE_EVENT";
    public const string CHRISTMAS_HIDE_TOPOBJECT = "CHRISTMAS_HIDE_TOP_OBJECT_FOR_CUTSCENE_EVENT";

    /// <summary>
    /// Map character names visited by RecoverCharactorSkin; names with no object on the map are
    /// skipped.
    /// </summary>
    public static string[] _charactorsName = new string[] { "C1", "C9", "C4" };

    private static ChristmasActivityMapController _instance = null;
    public static ChristmasActivityMapController Current
    {
        get { return _instance; }
    }

    void Awake()
    {
        // The most recently awakened controller becomes Current, and OnDestroy sets it back to
        // null.
        _instance = this;
        EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, BeforeEnterLoadingAnim);
        EventManager.RegisterEvent<GameObject>("On_Charactor_Loaded_Event", CharactorLoaded);
        EventManager.RegisterEvent<Cutscene,CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);

        SetCharactorSkin();
    }

    private void BeforeEnterLoadingAnim(bool changeScene)
    {
        ChristmasOverModel christmasModel = Singleton<GameManager>.Instance.User.GetDataModel<ChristmasOverModel>();
        // Progress stays 0 when the user has no ChristmasOverModel, and the progress event is
        // still raised with that 0.
        int progress = 0;
        if (christmasModel != null)
        {
            progress = christmasModel.GetActivityProgress();
        }
        EventManager.ExecuteEvent<int>(CHRISTMAS_PROGRESS_CHAGNE, progress);

        //在场景切换的时候排除剧情碎片
        ChristmasLoginActivityUserModel userModel = Singleton<ActivityManager>.Instance.GetUserModel<ChristmasLoginActivityUserModel>(ActivityType.ChristmasLogin);
        // Hiding top objects needs the login activity's model to exist and allow progress updates;
        // the same progress value is passed along.
        if (userModel != null && userModel.isCanUpdateProgress)
        {
            EventManager.ExecuteEvent<int>(CHRISTMAS_HIDE_TOPOBJECT, progress);
        }

        if (christmasModel != null && !christmasModel.HasPlayed)
        {
            SetCharactorSkin();
        }
    }

    private void SetCharactorSkin()
    {
    }

    private void OnCutsceneFinished(Cutscene cutscene, CutsceneStartType type)
    {
        ChristmasOverModel christmasModel = Singleton<GameManager>.Instance.User.GetDataModel<ChristmasOverModel>();
        if (christmasModel != null && !christmasModel.HasPlayed)
        {
            SetCharactorSkin();
        }
    }

    private void CharactorLoaded(GameObject obj)
    {
    }

    /// <summary>
    /// Static, so it runs without a controller instance, but it needs MapManager.Current to be
    /// available.
    /// </summary>
    public static void RecoverCharactorSkin()
    {
        for(int i = 0; i < _charactorsName.Length; i++)
        {
            MapCharactorObject charactor = MapManager.Current.GetMapCharactorObject(_charactorsName[i]);
            if (charactor == null)
            {
                continue;
            }
            charactor.SetSkin(0);
        }
    }

    /// <summary>
    /// Each handler registered in Awake is removed with the same event name and type arguments, so
    /// the event manager stops calling a destroyed controller.
    /// </summary>
    void OnDestroy()
    {
        _instance = null;
        EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, BeforeEnterLoadingAnim);
        EventManager.UnregisterEvent<GameObject>("On_Charactor_Loaded_Event", CharactorLoaded);
        EventManager.UnregisterEvent<Cutscene, CutsceneStartType>(CutsceneManager.CutsceneFinishEvent, OnCutsceneFinished);
    }
}
