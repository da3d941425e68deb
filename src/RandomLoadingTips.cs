/*
 * Cycles localized loading-screen tips, showing a new one every timeLength seconds through a
 * TextAddStringCycleEffect if one is assigned, otherwise directly in a Text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Loading界面Text,随机换一行Tip
/// </summary>
public class RandomLoadingTips : MonoBehaviour
{
    public static float timeLength = 2;

    [SerializeField]
    private TextAddStringCycleEffect _cycleEffect;
    [SerializeField]
    private Text _text;

    /// <summary>
    /// Starts below zero so the first Update shows a tip immediately.
    /// </summary>
    private float _timeLeft = -1;

    //当前Index
    private static int _currIndex = -1;

    private static readonly string[] _allTipLangKeys = new[]
    {
        "LoadingScreen_FlavorText01",
        "LoadingScreen_FlavorText02",
        "LoadingScreen_FlavorText03",
        "LoadingScreen_FlavorText04",
        "LoadingScreen_FlavorText05",
        "LoadingScreen_FlavorText06",
        "LoadingScreen_FlavorText07",
        "LoadingScreen_FlavorText08",
        "LoadingScreen_FlavorText09",
        "LoadingScreen_FlavorText10",
    };

    private void RandomText()
    {
        // The index is static, so it persists across instances and loading screens: only the first
        // tip is random, and later ones step on in order, e.g. 9 wraps to 0 with ten keys.
        if (_currIndex < 0)
        {
            _currIndex = Random.Range(0, _allTipLangKeys.Length);
        }
        else
        {
            _currIndex = (_currIndex + 1) % _allTipLangKeys.Length;
        }
        var langStr = BuiltinLangConf.GetLangByKey(_allTipLangKeys[_currIndex]);
        if (_cycleEffect && _cycleEffect != null)
        {
            _cycleEffect.SetBaseText(langStr);
        }
        else if (_text != null)
        {
            _text.text = langStr;
        }
        _timeLeft = timeLength;
    }

    private void Update()
    {
        _timeLeft -= Time.deltaTime;
        if (_timeLeft <= 0)
        {
            RandomText();
        }
    }
}
