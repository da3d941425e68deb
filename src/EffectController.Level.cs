using System;
using UnityEngine;

/// <summary>
/// The board effects of EffectController that take the board's types: bombs by colour, scores,
/// pieces flown to the level's targets in the top bar.
/// </summary>
public partial class EffectController
{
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
