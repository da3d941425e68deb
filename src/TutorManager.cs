using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Runs the step-by-step tutorials of the config "tutoConf":
/// {"tutors":[{"name":"level_5","scene":1,"level":5,"moves":0,"element":"Jelly",
///   "steps":[{"obj":"moves","text":"tutor.level5.1","image":"Tutor/level5_1","cells":[[row,col],…]}]}]}
/// A group starts (CheckActive) in its scene on its level when the level has used "moves" moves
/// (-1: on the level's start box) and the player has not done it yet; each TutoDone ends the
/// shown step, and the last one records the group as done in the user's UserCommonDataModel.
/// While a step lists cells, only those cells may be moved or clicked. A step points at the
/// object "obj" of the screens registered with Register: a TutorialedObj there is told when
/// the step begins and ends.
/// </summary>
public class TutorManager : Singleton<TutorManager>
{
    public const string CONFIG_NAME = "tutoConf";
    public const string TUTOR_STEP_PREFAB = "Tutor/TutorStep";

    private class Step
    {
        public string obj;
        public string text;
        public string image;
        public List<Vector2Int> cells = new List<Vector2Int>();
    }

    private class Group
    {
        public string name;
        public int scene;
        public int level;
        public int moves;
        public string element;
        public List<Step> steps = new List<Step>();
    }

    /// <summary>Steps done in the current scene; the level scene sets it to 0 when it starts.</summary>
    public static int CurrentSceneTutor;

    /// <summary>While false (the level editor's test play), no tutorial starts.</summary>
    public bool active = true;

    /// <summary>Zero-based level index to the name of the element tutorial of that level.</summary>
    public Dictionary<int, string> levelSceneElementTypeDict = new Dictionary<int, string>();
    /// <summary>Element type name to the level its tutorial is on.</summary>
    public Dictionary<string, int> levelSceneElementTypeLvDict = new Dictionary<string, int>();

    private readonly List<Group> _groups = new List<Group>();
    private readonly Dictionary<string, TutorObj> _tutorObjs = new Dictionary<string, TutorObj>();
    private Group _current;
    private int _stepIndex;
    private GameObject _stepView;
    private TutorialedObj _stepTarget;

    /// <summary>Whether a tutorial step is showing.</summary>
    public static bool isTutorAct()
    {
        return Instance != null && Instance._current != null;
    }

    public static void UnRegist(string name)
    {
        if (Instance != null && name != null)
        {
            Instance._tutorObjs.Remove(name);
        }
    }

    /// <summary>Reads the tutorials of the config (called when the configs are loaded).</summary>
    public void InitConfig()
    {
        ReadConfig(GameConfig.Instance.GetConfig(CONFIG_NAME));
    }

    private void ReadConfig(MTJSONObject conf)
    {
        _groups.Clear();
        levelSceneElementTypeDict.Clear();
        levelSceneElementTypeLvDict.Clear();
        MTJSONObject tutors = conf != null ? conf.Get("tutors") : null;
        if (tutors == null || !tutors.isList)
        {
            MTDebug.LogError("[TutorManager] " + CONFIG_NAME + " has no tutors list");
            return;
        }
        foreach (MTJSONObject item in tutors.list)
        {
            Group group = new Group();
            group.name = item.GetString("name", string.Empty);
            group.scene = item.GetInt("scene", 1);
            group.level = item.GetInt("level", 0);
            group.moves = item.GetInt("moves", -1);
            group.element = item.GetString("element", string.Empty);
            MTJSONObject steps = item.Get("steps");
            if (steps != null && steps.isList)
            {
                foreach (MTJSONObject stepJson in steps.list)
                {
                    Step step = new Step();
                    step.obj = stepJson.GetString("obj", string.Empty);
                    step.text = stepJson.GetString("text", string.Empty);
                    step.image = stepJson.GetString("image", string.Empty);
                    MTJSONObject cells = stepJson.Get("cells");
                    if (cells != null && cells.isList)
                    {
                        foreach (MTJSONObject cell in cells.list)
                        {
                            step.cells.Add(new Vector2Int(cell.list[0].i, cell.list[1].i));
                        }
                    }
                    group.steps.Add(step);
                }
            }
            _groups.Add(group);
            if (!string.IsNullOrEmpty(group.element))
            {
                levelSceneElementTypeDict[group.level - 1] = group.name;
                levelSceneElementTypeLvDict[group.element] = group.level;
            }
        }
    }

    /// <summary>Starts with no tutorial showing (called when the user is loaded).</summary>
    public void Init()
    {
        EndStep();
        _current = null;
    }

    public void Register(string name, TutorObj obj)
    {
        _tutorObjs[name] = obj;
    }

    public TutorObj GetTutorObj(string name)
    {
        TutorObj obj;
        return name != null && _tutorObjs.TryGetValue(name, out obj) ? obj : null;
    }

    private static UserCommonDataModel UserTutors()
    {
        UserModel user = GameManager.Instance.User;
        return user != null ? user.GetDataModel<UserCommonDataModel>() : null;
    }

    private Group FindGroup(int scene, int levelId, int costMoves, bool anyMoves)
    {
        UserCommonDataModel done = UserTutors();
        foreach (Group group in _groups)
        {
            if (group.scene == scene && group.level == levelId && (anyMoves || group.moves == costMoves)
                && group.steps.Count > 0 && (done == null || !done.IsTutorCompleted(group.name)))
            {
                return group;
            }
        }
        return null;
    }

    /// <summary>
    /// Starts the tutorial of scene and level due at costMoves, showing its first step after
    /// delay seconds; true if one is showing now or was started.
    /// </summary>
    public bool CheckActive(int scene, float delay, int levelId, int costMoves, bool firstTime)
    {
        if (_current != null)
        {
            return true;
        }
        if (!active)
        {
            return false;
        }
        Group group = FindGroup(scene, levelId, costMoves, false);
        if (group == null)
        {
            return false;
        }
        _current = group;
        _stepIndex = 0;
        if (delay > 0f)
        {
            Invoke("ShowStep", delay);
        }
        else
        {
            ShowStep();
        }
        return true;
    }

    /// <summary>Whether the level still has a tutorial of scene that the player has not done.</summary>
    public bool CheckHasNextTutorial(int scene, int levelId)
    {
        return active && FindGroup(scene, levelId, 0, true) != null;
    }

    /// <summary>Ends the shown step; after the last step the tutorial is recorded as done.</summary>
    public void TutoDone()
    {
        if (_current == null)
        {
            return;
        }
        CancelInvoke("ShowStep");
        EndStep();
        CurrentSceneTutor++;
        _stepIndex++;
        if (_stepIndex < _current.steps.Count)
        {
            ShowStep();
            return;
        }
        UserCommonDataModel done = UserTutors();
        if (done != null)
        {
            done.TutorComplete(_current.name);
            GameManager.Instance.OnUserDataUpdated();
        }
        _current = null;
    }

    private Step CurrentStep()
    {
        return _current != null && _stepIndex < _current.steps.Count ? _current.steps[_stepIndex] : null;
    }

    private void ShowStep()
    {
        Step step = CurrentStep();
        if (step == null)
        {
            return;
        }
        foreach (TutorObj obj in _tutorObjs.Values)
        {
            GameObject target = obj.GetObject(step.obj);
            if (target != null)
            {
                _stepTarget = target.GetComponent<TutorialedObj>();
                break;
            }
        }
        if (_stepTarget != null)
        {
            _stepTarget.Begin();
        }
        _stepView = AssetUtility.InstantiatePrefab(TUTOR_STEP_PREFAB, false, true, false);
        if (_stepView != null)
        {
            Text text = _stepView.GetComponentInChildren<Text>();
            if (text != null)
            {
                text.text = LangConfig.Current.GetLangByKey(step.text);
            }
            Image image = _stepView.GetComponentInChildren<Image>();
            if (image != null && !string.IsNullOrEmpty(step.image))
            {
                image.sprite = Resources.Load<Sprite>(step.image);
            }
        }
    }

    private void EndStep()
    {
        if (_stepTarget != null)
        {
            _stepTarget.End();
            _stepTarget = null;
        }
        if (_stepView != null)
        {
            Destroy(_stepView);
            _stepView = null;
        }
    }

    private bool IsStepCell(int row, int col)
    {
        Step step = CurrentStep();
        return step == null || step.cells.Count == 0 || step.cells.Contains(new Vector2Int(row, col));
    }

    /// <summary>Checks that every step's image is in the build; message lists the missing ones.</summary>
    public bool CheckTutorImage(out string message)
    {
        List<string> missing = new List<string>();
        foreach (Group group in _groups)
        {
            foreach (Step step in group.steps)
            {
                if (!string.IsNullOrEmpty(step.image) && Resources.Load<Sprite>(step.image) == null)
                {
                    missing.Add(group.name + ":" + step.image);
                }
            }
        }
        message = missing.Count == 0 ? "tutor images OK" : "missing tutor images: " + string.Join(", ", missing.ToArray());
        return missing.Count == 0;
    }

    // The board checks: while a step lists cells, only those may be used.
    public bool IsAllowMove(CellModel cell)
    {
        return _current == null || (cell != null && IsStepCell(cell.row, cell.col));
    }

    public bool CheckCellClickable(List<CellModel> cells)
    {
        if (_current == null)
        {
            return true;
        }
        foreach (CellModel cell in cells)
        {
            if (IsStepCell(cell.row, cell.col))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>Whether the shown step highlights cell.</summary>
    public bool CheckCellHighlight(CellModel cell)
    {
        Step step = CurrentStep();
        return step != null && cell != null && step.cells.Count > 0 && IsStepCell(cell.row, cell.col);
    }
}
