using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The view of one level target (top bar, start box, previews): the target's icon and the number
/// still to collect; a tick instead of the number once it is complete.
/// </summary>
public class Require : MonoBehaviour
{
    public Image icon;
    public Text numText;
    public GameObject completeMark;
    /// <summary>Where, from the icon, collected pieces fly to.</summary>
    public Vector3 collectFlyTargetOffset = Vector3.zero;

    private RequireType _type;
    private TargetModel _target;
    private int _num;
    private bool _completed;

    public bool Completed
    {
        get { return _completed; }
    }

    public int num
    {
        get { return _num; }
        set
        {
            _num = value;
            if (numText != null)
            {
                numText.text = _num.ToString();
            }
        }
    }

    public void InitView(RequireType type, TargetModel target, LevelSkinType skinType)
    {
        _type = type;
        _target = target;
        _completed = false;
        num = type == RequireType.LevelTopBar ? target.GetRemainNum() : target.numReq;
        if (numText != null)
        {
            numText.gameObject.SetActive(true);
        }
        if (completeMark != null)
        {
            completeMark.SetActive(false);
        }
    }

    public Vector3 GetCollectFlyTargetOffset()
    {
        return collectFlyTargetOffset;
    }

    /// <summary>The icon takes a collected piece: it pops once.</summary>
    public void ShowCollectAnimAndPlaySound()
    {
        Transform t = icon != null ? icon.transform : transform;
        t.localScale = Vector3.one * 1.2f;
        StartCoroutine(ScaleBack(t));
    }

    System.Collections.IEnumerator ScaleBack(Transform t)
    {
        yield return new WaitForSeconds(0.15f);
        t.localScale = Vector3.one;
    }

    public void ShowCompleteAnim(TargetModel target)
    {
        _completed = true;
        if (numText != null)
        {
            numText.gameObject.SetActive(false);
        }
        if (completeMark != null)
        {
            completeMark.SetActive(true);
        }
    }

    /// <summary>A particle effect on the icon for duration seconds.</summary>
    public void ShowParticleEffect(string path, float duration)
    {
        GameObject effect = AssetUtility.InstantiatePrefab(path);
        if (effect == null)
        {
            return;
        }
        effect.transform.SetParent(transform, false);
        Destroy(effect, duration);
    }
}
