/*
 * Plays a timed combo celebration on a UI object. ShowEffect activates the object and picks a
 * variant name from the requested size. It shows that variant either as a Spine word skin or as
 * localized text, depending on whether the current language has an entry in wordTextConfigs. It
 * then starts the background and effect Spine animations and the combo sound, and schedules Hide
 * after a fixed duration, which it also returns to the caller. OnDestroy stops the object's
 * running actions, including that pending Hide.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using QuabeRex.Actions;
using EasyAlphabetArabic;

[Serializable]
public class ComboWordTextConfig
{
    public string code;
    public int font;
    public bool outLine;
}

public class ComboAnim : MonoBehaviour
{
    /// <summary>
    /// Seconds until Hide runs; ShowEffect also returns this value so callers can wait the same
    /// span.
    /// </summary>
    private static float animTimeLength = 1.633f;
    private static string _spineAnim = "show";
    /// <summary>
    /// Number of numbered variants for each combo size; a suffix from _1 to that count is chosen at
    /// random.
    /// </summary>
    private static int _smallComboNum = 5;
    private static int _middleComboNum = 4;
    private static int _bigComboNum = 2;
    public Animator animator;
    public SkeletonGraphic bg;
    public SkeletonGraphic effect;

    public SkeletonGraphic wordSpine;
    public Text wordText;
    public Outline wordTextOutLine;
    /// <summary>
    /// Languages listed here are shown as localized text instead of the Spine word skin, and each
    /// entry's outLine toggles the text outline.
    /// </summary>
    public ComboWordTextConfig[] wordTextConfigs;

    public float ShowEffect(string animName)
    {
        gameObject.SetActive(true);
        // num stays -1 for any name other than small, middle or big, so such names are used
        // without a suffix.
        int num = -1;
        if (animName == "small")
        {
            num = _smallComboNum;
        }
        else if (animName == "middle")
        {
            num = _middleComboNum;
        }
        else if (animName == "big")
        {
            num = _bigComboNum;
        }

        string anim = animName;
        if (num > 0)
        {
            // Random.Range with int arguments excludes the upper bound, so small (5) yields
            // small_1 through small_5.
            anim = string.Format("{0}_{1}", animName, UnityEngine.Random.Range(0, num) + 1);
        }

        string curLangType = LangConfig.Current.CurLangCode;
        bool defaultSetting = true;
        // The loop does not break, so with duplicate codes the last matching entry's outline
        // setting wins.
        foreach (var config in wordTextConfigs)
        {
            if (curLangType == config.code)
            {
                defaultSetting = false;
                wordTextOutLine.enabled = config.outLine;
            }
        }

        if (defaultSetting)
        {
            wordSpine.gameObject.SetActive(true);
            wordText.gameObject.SetActive(false);
            
            // The chosen skin is set both as the initial skin and on the live skeleton before the
            // show animation starts.
            wordSpine.initialSkinName = anim;
            wordSpine.Skeleton.SetSkin(anim);
            wordSpine.AnimationState.SetAnimation(0, _spineAnim, false);
        }
        else
        {
            wordSpine.gameObject.SetActive(false);
            wordText.gameObject.SetActive(true);
            // Text key is rewardtext. plus the chosen variant, e.g. rewardtext.middle_3.
            wordText.text = LangConfig.Current.GetLangByKey(string.Format("rewardtext.{0}", anim));
            if (LangConfig.Current.IsArabic())
            {
                // 手动换行，防止styleText自动换行导致Text显示不全
                wordText.text = EasyArabicCore.CorrectWithLineWrapping(null, wordText);
            }
            
            // Restarts the RewardText state on layer 0 from normalized time 0.
            animator.Play("RewardText", 0, 0);
        }
        
        bg.AnimationState.SetAnimation(0, _spineAnim, false);
        effect.AnimationState.SetAnimation(0, _spineAnim, false);

        SoundManager.Instance.Combo(anim);
        // Hide is scheduled through the RunActions delay rather than a coroutine.
        gameObject.RunActions(new MTDelayTime(animTimeLength),
            new MTCallFunc(() => { Hide(); }));
        return animTimeLength;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        gameObject.StopAllActions();
    }
}
