/*
 * A single cached prompt that shows a text message with an animation and hides itself after a
 * delay. It registers itself in UIManager's global cache on Awake, and Current retrieves it from
 * there.
 */
using UnityEngine;
using UnityEngine.UI;
using QuabeRex;

public class PromptInfo : MonoBehaviour, UICacheInfo
{
    public Text proText;
    public UIElementEffect effect;

    UIHolderType UICacheInfo.HolderType()
    {
        return UIHolderType.Info;
    }

    bool UICacheInfo.GlobalCache()
    {
        return true;
    }
    GameObject UICacheInfo.CacheGameObject()
    {
        return this.gameObject;
    }

    bool _prompting = false;
    public static PromptInfo Current
    {
        get
        {
            return QuabeRex.Singleton<UIManager>.Instance.GetCacheGameObject<PromptInfo>();
        }
    }

    void Awake()
    {
        // If the cache rejects this instance, it returns without hiding itself.
        if (!QuabeRex.Singleton<UIManager>.Instance.AddCacheGameObject(this))
        {
            return;
        }
        SetPrompting(false);
    }

    void SetPrompting(bool pro)
    {
        _prompting = pro;
        this.gameObject.SetActive(_prompting);
    }

    public void ShowPrompt(string notice, float time = 1.5f, float yOffset = 0)
    {
        // A prompt already showing has its pending PromptFinished cancelled, so the new message
        // gets its full time. CancelInvoke clears every pending Invoke on this component.
        if (_prompting)
        {
            CancelInvoke();
        }
        SetPrompting(true);
        proText.text = notice;
        // x and z come from localPosition and only y is replaced; the result is written as
        // anchoredPosition.
        Vector3 pos = proText.rectTransform.localPosition;
        pos.y = yOffset;
        proText.rectTransform.anchoredPosition = pos;
        effect.ShowAnim();
        // A time of zero or less keeps the prompt shown until PromptFinished is called.
        if(time > 0)
        {
            Invoke("PromptFinished", time);
        }
    }

    public void PromptFinished()
    {
        SetPrompting(false);
    }
}
