/*
 * Character panel shown in its own environment status. Show cancels earlier slide animations,
 * slides the first child in from 2000 units to the right with a fade, re-enables map UI events
 * when that slide ends, and lays out one head icon per configured character. Hide starts the base
 * delayed hide and at the same time slides and fades the panel out.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MapUICharacterInfo : MapUIBase
{
    [SerializeField]
    private GameObject headPrefab;
    [SerializeField]
    private Transform headParent;

    /// <summary>
    /// Each running slide template, mapped to the target it was created for.
    /// </summary>
    private Dictionary<CurveTemplate, Transform> _currCurveTemplates = new Dictionary<CurveTemplate, Transform>();

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
    }

    public override void Show()
    {
        base.Show();

        ClearCurveTemplates();
        CreateCurveTemplateIn(gameObject.transform.GetChild(0), 0f, 2000f).endCallBack = () =>
        {
            if(MapUIInfo.Current != null)
            {
                MapUIInfo.Current.SetUIEventState(true);
            }
        };
        InitHeads();
    }

    private void InitHeads()
    {
        // Resets the head container's position before the icons are refreshed.
        headParent.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

        var userModel = GameManager.Instance.User.GetDataModel<CharacterInfoUserModel>();
        var list = CharacterInfoConfig.Current.characterList;
        // Unlocked characters come before locked ones, then by ascending screenIndex; an unlocked
        // character with screenIndex 5 sorts before a locked one with screenIndex 1. The config
        // list itself is reordered.
        list.Sort((x, y) =>
        {
            bool xBool = userModel.unlockedCharacters.ContainsKey(x.characterId);
            bool yBool = userModel.unlockedCharacters.ContainsKey(y.characterId);
            if (xBool ^ yBool)
            {
                return xBool ? -1 : 1;
            }
            return x.screenIndex < y.screenIndex ? -1 : 1;
        });
        var heads = headParent.GetComponentsInChildren<CharacterInfoHeadIcon>();
        CharacterHeadIconCollection collection = Resources.Load<GameObject>("CharacterInfoHead/CharacterHeadIcons").GetComponent<CharacterHeadIconCollection>();
        CharacterInfoHeadIcon icon = null;
        // Existing head icons are reused by position; missing ones are instantiated under
        // headParent with an identity local transform.
        for (int i = 0; i < list.Count; i++)
        {
            if (heads != null && i < heads.Length)
            {
                icon = heads[i];
            }
            else
            {
                GameObject tempGo = GameObject.Instantiate(headPrefab);
                tempGo.transform.SetParent(headParent);
                tempGo.transform.localScale = Vector3.one;
                tempGo.transform.localRotation = Quaternion.Euler(Vector3.zero);
                tempGo.transform.localPosition = new Vector3(0f, 0f, 0f);
                icon = tempGo.GetComponent<CharacterInfoHeadIcon>();
            }
            if (icon != null)
            {
                var characterId = list[i].characterId;
                var model = userModel.GetCharacterById(characterId);
                // A character without a user model is locked; isNew follows the model's
                // NewInfoToCheck.
                bool isLocked = model == null;
                bool isNew = model != null && model.NewInfoToCheck;
                icon.Display(characterId, isNew, isLocked, collection.GetHeadIcon(list[i].screenIndex, isLocked), collection.silhouetteMat);
            }
        }
    }

    public override void Hide(float delay, HopEnvStatus status, string cutscene, CutsceneStartType type)
    {
        base.Hide(delay, status, cutscene, type);
        ClearCurveTemplates();
        CreateCurveTemplateOut(gameObject.transform.GetChild(0), 0f, 2000f);
    }

    /// <summary>
    /// The out animation lasts 0.3 s against 1 s for the in animation, with the same negated
    /// travel.
    /// </summary>
    private CurveTemplate CreateCurveTemplateOut(Transform target, float delayTime, float distanceX)
    {
        GetComponent<CanvasGroupFade>().FadeOutAnim(null);
        CurveTemplate script = AssetUtility.CreateCurveTemplate("window2_out");
        script.target = target;
        script.info.delay = delayTime;
        script.info.duration = 0.3f;
        script.info.distanceX = -distanceX;
        script.isExecute = true;
        _currCurveTemplates.Add(script, script.target);
        return script;
    }

    private CurveTemplate CreateCurveTemplateIn(Transform target, float delayTime, float distanceX)
    {
        GetComponent<CanvasGroupFade>().FadeInAnim(null);
        CurveTemplate script = AssetUtility.CreateCurveTemplate("window2_in");
        script.target = target;
        script.info.delay = delayTime;
        script.info.duration = 1f;
        script.info.distanceX = -distanceX;
        // The target starts at x = distanceX, and the template is given -distanceX as its travel.
        script.target.GetComponent<RectTransform>().anchoredPosition = Vector3.right * distanceX;
        script.isExecute = true;
        _currCurveTemplates.Add(script, script.target);
        return script;
    }

    private void ClearCurveTemplates()
    {
        foreach (var c in _currCurveTemplates)
        {
            // Only templates still aimed at their original target are stopped.
            if (c.Key.target == c.Value)
            {
                c.Key.isExecute = false;
            }
        }
        _currCurveTemplates.Clear();
    }
}
