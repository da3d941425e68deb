using CinemaDirector;
using QuabeRex;
using UnityEngine;

/// <summary>
/// Plays the map's tutorials: a tutorial is a cutscene prefab "Tutorial/ID" played under this
/// object. TutorialStartEvent and TutorialFinishEvent carry the tutorial's id; a tutorial whose
/// prefab is missing finishes at once, so that what waits for it goes on.
/// </summary>
public class TutorialManager : MonoBehaviour
{
    public const string TutorialStartEvent = "TutorialManager.TutorialStartEvent";
    public const string TutorialFinishEvent = "TutorialManager.TutorialFinishEvent";
    public const string TUTORIAL_PREFAB_FOLDER = "Tutorial/";

    private static TutorialManager _current;
    private Cutscene _tutorial;
    private string _tutorialId;

    public static TutorialManager Current
    {
        get { return _current; }
    }

    /// <summary>The tutorial playing now, or null.</summary>
    public Cutscene Tutorial
    {
        get { return _tutorial; }
    }

    void Awake()
    {
        _current = this;
    }

    void OnDestroy()
    {
        if (_current == this)
        {
            _current = null;
        }
    }

    /// <summary>Plays the tutorial id, stopping the one that plays.</summary>
    public void Play(string id)
    {
        if (_tutorial != null)
        {
            _tutorial.Stop();
        }
        GameObject go = AssetUtility.InstantiatePrefab(TUTORIAL_PREFAB_FOLDER + id, false);
        Cutscene cutscene = go != null ? go.GetComponent<Cutscene>() : null;
        EventManager.ExecuteEvent<string>(TutorialStartEvent, id);
        if (cutscene == null)
        {
            if (go != null)
            {
                Destroy(go);
            }
            EventManager.ExecuteEvent<string>(TutorialFinishEvent, id);
            return;
        }
        go.name = id;
        go.transform.SetParent(transform, false);
        _tutorial = cutscene;
        _tutorialId = id;
        cutscene.CutsceneFinished += OnTutorialFinished;
        cutscene.Play();
    }

    private void OnTutorialFinished(object sender, CutsceneEventArgs e)
    {
        Cutscene cutscene = (Cutscene)sender;
        cutscene.CutsceneFinished -= OnTutorialFinished;
        if (cutscene != _tutorial)
        {
            return;
        }
        string id = _tutorialId;
        _tutorial = null;
        _tutorialId = null;
        Destroy(cutscene.gameObject);
        EventManager.ExecuteEvent<string>(TutorialFinishEvent, id);
    }
}
