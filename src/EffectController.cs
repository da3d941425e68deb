using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The level's effects: particle prefabs shown at a grid or UI position and given back to their
/// pool after their time, and objects flown along a straight path to a target. Grid positions
/// are (col, row) in the grid effects holder; UI ones are in the UI effects holder.
/// </summary>
public class EffectController : MonoBehaviour
{
    /// <summary>Rotation value that keeps the prefab's own rotation.</summary>
    public const float KEEP_ROTATION = 12345f;
    public const string COMMON_COMBINATION = "Effects/Particle/bomb/common_combination";
    public const string COLOR_COLOR_COMBINATION = "Effects/Particle/bomb/color_color_combination";
    public const string COLOR_COLOR_EXPLOSION = "Effects/Particle/bomb/color_color_explosion";
    public const string COLOR_COLOR_EXPLOSION_MIRROR = "Effects/Particle/bomb/color_color_explosion_mirror";
    public const string PIANO_NOTE = "Effects/Particle/Piano/Piano_note";
    public const float PIANO_NOTE_FLY_TIME = 0.3f;
    public const float PIANO_NOTE_INTERVAL = 0.1f;
    public const float PROGRESS_FLY_TIME = 0.6f;
    public const string PROGRESS_FLY_EFFECT = "Effects/Particle/progressUI/progress_fly";

    public Transform uiEffectsHolder;
    public Transform gridEffectsHolder;

    private static EffectController _current;

    public static EffectController Current
    {
        get { return _current; }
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

    /// <summary>Shows the effect at grid cell (x, y) (or at that local position under parent) and gives it back after lifetime seconds (0: it stays).</summary>
    public GameObject ShowEffectAndDestroy(string path, float x, float y, float delay = 0f, float lifetime = 2f, float scale = 1f, Transform parent = null)
    {
        return ShowEffectAndDestroy(path, new Vector3(x, y, 0f), delay, lifetime, scale, parent);
    }

    /// <summary>
    /// Shows the effect at pos under parent (the grid effects holder by default), scaled, turned
    /// rotationZ degrees (KEEP_ROTATION: as the prefab is), after delay seconds; it is given
    /// back lifetime seconds after it shows (0: it stays) and then onDestroyed runs. Null when
    /// there is no such effect.
    /// </summary>
    public GameObject ShowEffectAndDestroy(string path, Vector3 pos, float delay = 0f, float lifetime = 2f, float scale = 1f, Transform parent = null, Action onDestroyed = null, float rotationZ = KEEP_ROTATION, Action onShown = null)
    {
        GameObject effect = AssetUtility.InstantiatePrefab(path, true, delay <= 0f, false);
        if (effect == null)
        {
            return null;
        }
        effect.transform.SetParent(parent != null ? parent : gridEffectsHolder, false);
        effect.transform.localPosition = pos;
        effect.transform.localScale = Vector3.one * scale;
        if (rotationZ != KEEP_ROTATION)
        {
            effect.transform.localEulerAngles = new Vector3(0f, 0f, rotationZ);
        }
        TrailRendererBugFix(effect);
        StartCoroutine(EffectLife(effect, delay, lifetime, onShown, onDestroyed));
        return effect;
    }

    private IEnumerator EffectLife(GameObject effect, float delay, float lifetime, Action onShown, Action onDestroyed)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
            effect.SetActive(true);
        }
        if (onShown != null)
        {
            onShown();
        }
        if (lifetime <= 0f)
        {
            yield break;
        }
        yield return new WaitForSeconds(lifetime);
        AssetUtility.PoolDestroy(effect);
        if (onDestroyed != null)
        {
            onDestroyed();
        }
    }

    public void DestroyEffect(GameObject effect, float delay)
    {
        AssetUtility.PoolDestroy(effect, delay);
    }

    /// <summary>Clears the trails of a reused object so that it does not draw a line from where it was.</summary>
    public static void TrailRendererBugFix(GameObject go)
    {
        if (go == null)
        {
            return;
        }
        foreach (TrailRenderer trail in go.GetComponentsInChildren<TrailRenderer>(true))
        {
            trail.Clear();
        }
    }

    /// <summary>Hides every effect that shows now.</summary>
    public void ForceHolderHide()
    {
        HideChildren(uiEffectsHolder);
        HideChildren(gridEffectsHolder);
    }

    private static void HideChildren(Transform holder)
    {
        if (holder == null)
        {
            return;
        }
        foreach (Transform child in holder)
        {
            child.gameObject.SetActive(false);
        }
    }

    public void ShowCommonCombination(Vector3 pos)
    {
        ShowEffectAndDestroy(COMMON_COMBINATION, pos);
    }

    public void ShowColorWithColorCombination(Vector3 pos)
    {
        ShowEffectAndDestroy(COLOR_COLOR_COMBINATION, pos);
    }

    public void ShowColorWithColorExplosion(Vector3 pos)
    {
        ShowEffectAndDestroy(COLOR_COLOR_EXPLOSION, pos);
    }

    public void ShowColorWithColorExplosionMagicMirror(Vector3 pos)
    {
        ShowEffectAndDestroy(COLOR_COLOR_EXPLOSION_MIRROR, pos);
    }

    /// <summary>Flies a note from start to end after waitTime; gives the wait for the next note.</summary>
    public float PlayPianoNoteFly(Vector2 start, Vector2 end, float waitTime)
    {
        GameObject note = ShowEffectAndDestroy(PIANO_NOTE, start, waitTime, 0f);
        if (note != null)
        {
            StartCoroutine(Fly(note.transform, end, waitTime, PIANO_NOTE_FLY_TIME, () => AssetUtility.PoolDestroy(note)));
        }
        return waitTime + PIANO_NOTE_INTERVAL;
    }

    /// <summary>Flies a spark from the world position from to the progress icon at to; arrived(progress) runs when it gets there.</summary>
    public void ProgressIconCurveFly(Vector3 to, Vector3 from, Action<int> arrived, int progress)
    {
        GameObject spark = AssetUtility.InstantiatePrefab(PROGRESS_FLY_EFFECT, true, true, false);
        Action done = () =>
        {
            if (spark != null)
            {
                AssetUtility.PoolDestroy(spark);
            }
            if (arrived != null)
            {
                arrived(progress);
            }
        };
        if (spark == null)
        {
            StartCoroutine(Wait(PROGRESS_FLY_TIME, done));
            return;
        }
        spark.transform.SetParent(uiEffectsHolder, true);
        spark.transform.position = from;
        StartCoroutine(FlyWorld(spark.transform, to, PROGRESS_FLY_TIME, done));
    }

    private static IEnumerator Wait(float seconds, Action done)
    {
        yield return new WaitForSeconds(seconds);
        done();
    }

    /// <summary>Moves target in its parent's space to local position end in duration seconds, after delay.</summary>
    protected static IEnumerator Fly(Transform target, Vector3 end, float delay, float duration, Action done)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        Vector3 start = target.localPosition;
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            target.localPosition = Vector3.Lerp(start, end, t / duration);
            yield return null;
        }
        target.localPosition = end;
        if (done != null)
        {
            done();
        }
    }

    /// <summary>Moves target to world position end in duration seconds.</summary>
    protected static IEnumerator FlyWorld(Transform target, Vector3 end, float duration, Action done)
    {
        Vector3 start = target.position;
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            target.position = Vector3.Lerp(start, end, t / duration);
            yield return null;
        }
        target.position = end;
        if (done != null)
        {
            done();
        }
    }

    // The board effects: bombs by colour, scores, pieces flown to the level's targets in the top bar.
    public const string SCORE_NUMBER = "Effects/Particle/number/fly_number";
    public const string BOMB_EFFECT_FOLDER = "Effects/Particle/bomb/";
    public const float SCORE_SHOW_TIME = 1f;
    public const float SCORE_STEP_DELAY = 0.1f;
    public const float TARGET_FLY_TIME = 0.8f;

    private static string BombEffect(string kind, ElementColor color)
    {
        return BOMB_EFFECT_FOLDER + kind + "_" + color;
    }

    /// <summary>Shows the score got at (row, col); the count-th score of a chain shows a step later.</summary>
    public void ShowElimScore(float row, float col, int score, ElementColor color, int count = 1)
    {
        GameObject number = ShowEffectAndDestroy(SCORE_NUMBER, new Vector3(col, row, 0f), Math.Max(0, count - 1) * SCORE_STEP_DELAY, SCORE_SHOW_TIME);
        if (number == null)
        {
            return;
        }
        TextMesh text = number.GetComponentInChildren<TextMesh>();
        if (text != null)
        {
            text.text = score.ToString();
        }
    }

    public void ShowHBombEffect(ElementColor color, int row, int col, float scale, bool madeByRainbow)
    {
        ShowEffectAndDestroy(BombEffect(madeByRainbow ? "h_rainbow" : "h_bomb", color), new Vector3(col, row, 0f), 0f, 2f, scale);
    }

    public void ShowVBombEffect(ElementColor color, int row, int col, float scale, bool madeByRainbow)
    {
        ShowEffectAndDestroy(BombEffect(madeByRainbow ? "v_rainbow" : "v_bomb", color), new Vector3(col, row, 0f), 0f, 2f, scale);
    }

    public void ShowSBombEffect(ElementColor color, int row, int col)
    {
        ShowEffectAndDestroy(BombEffect("s_bomb", color), new Vector3(col, row, 0f));
    }

    public void ShowEightDirectionBombEffect(ElementColor color, int row, int col)
    {
        ShowEffectAndDestroy(BombEffect("eight_bomb", color), new Vector3(col, row, 0f));
    }

    /// <summary>Two square bombs together; power is how far the blast goes.</summary>
    public void ShowSquareWithSquare(Vector3 pos, ElementColor color, int power)
    {
        ShowEffectAndDestroy(BombEffect("square_square", color), pos, 0f, 2f, power * 0.5f);
    }

    private void ShowAt(string path, ItemView view)
    {
        if (view != null)
        {
            ShowEffectAndDestroy(path, view.transform.localPosition);
        }
    }

    public void PlayElimElementEffect(Element view)
    {
        ShowAt("Effects/Particle/elim/" + view.GetType().Name, view);
    }

    public void PlayComplexBornEffect(Element view)
    {
        ShowAt("Effects/Particle/born/complex_born", view);
    }

    public void ShowCollectBombEffetForActivity(Element view)
    {
        ShowAt("Effects/Particle/activity/collect_bomb", view);
    }

    public void ShowCollectJellyEffectForToyCarActivity(Element view, string path, float delay)
    {
        ShowEffectAndDestroy(path, view.transform.localPosition, delay);
    }

    public void ShowCollectJellyEffectForJuicerActivity(Element view, string path, float delay)
    {
        ShowEffectAndDestroy(path, view.transform.localPosition, delay);
    }

    public void PlayCrushAdditionEffect(Addition view)
    {
        ShowAt("Effects/Particle/addition/" + view.addition.type + "_crush", view);
    }

    public void PlayAddAdditionEffect(Addition view)
    {
        ShowAt("Effects/Particle/addition/" + view.addition.type + "_add", view);
    }

    public void PlayBreakObstacleEffect(Obstacle view, int hp)
    {
        ShowAt("Effects/Particle/obstacle/" + view.obstacle.type + "_break_" + hp, view);
    }

    /// <summary>
    /// Flies go to the level target targetIndex in the top bar after delay; onArrived runs there,
    /// and with destroyOnArrive go is given back to its pool; keepParent leaves it where it is in
    /// the hierarchy. Pieces of a higher curveIndex leave a little later; the other arguments do
    /// not change the flight.
    /// </summary>
    public void ItemFlyToTargetByAnimCurve(GameObject go, int targetIndex, bool isUI = false, float delay = 0f, int curveIndex = 0, Action onArrived = null, bool destroyOnArrive = true, bool keepParent = false)
    {
        FlyToTarget(go, targetIndex, delay + curveIndex * 0.05f, onArrived, destroyOnArrive, keepParent);
    }

    /// <summary>Flies go under parent to the level target targetIndex in time seconds, then gives it back to its pool.</summary>
    public void ItemFlyToTarget(GameObject go, int targetIndex, Transform parent, float time)
    {
        if (go == null)
        {
            return;
        }
        go.transform.SetParent(parent, true);
        Vector3 target = LevelTopBar.Current != null ? LevelTopBar.Current.GetRequireTargetPos(targetIndex) : go.transform.position;
        StartCoroutine(FlyWorld(go.transform, target, time, () => AssetUtility.PoolDestroy(go)));
    }

    public void CollectionFlyToTargetByAnimCurve(GameObject go, int targetIndex, bool isFirst, bool destroyOnArrive = true, float delay = 0f, CollectionType type = default(CollectionType), bool keepParent = false)
    {
        FlyToTarget(go, targetIndex, delay, null, destroyOnArrive, keepParent);
    }

    public void ExitElementFlyToTargetByCurve(GameObject go, int targetIndex, float delay, bool destroyOnArrive)
    {
        FlyToTarget(go, targetIndex, delay, null, destroyOnArrive, false);
    }

    private void FlyToTarget(GameObject go, int targetIndex, float delay, Action onArrived, bool destroyOnArrive, bool keepParent)
    {
        if (go == null)
        {
            return;
        }
        Vector3 target = LevelTopBar.Current != null ? LevelTopBar.Current.GetRequireTargetPos(targetIndex) : go.transform.position;
        if (!keepParent)
        {
            go.transform.SetParent(uiEffectsHolder, true);
        }
        Action arrived = () =>
        {
            if (onArrived != null)
            {
                onArrived();
            }
            if (destroyOnArrive)
            {
                AssetUtility.PoolDestroy(go);
            }
        };
        StartCoroutine(DelayedFlyWorld(go.transform, target, delay, arrived));
    }

    private System.Collections.IEnumerator DelayedFlyWorld(Transform target, Vector3 end, float delay, Action done)
    {
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        yield return FlyWorld(target, end, TARGET_FLY_TIME, done);
    }
}
