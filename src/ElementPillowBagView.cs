/*
 * Displays a bag-shaped grid element, three, four or five columns wide, that counts collected
 * items toward a target number and then leaves the board. InitView picks the front skeleton, back
 * skeleton and counter label that match the model's colSpan, hides the skeletons for the other
 * widths, and skins the front bag from the model's one or two target colors. Each AddTarget call
 * raises currentCount, refreshes the label after a short delay and, when the target is reached,
 * asks the engine to remove the bag. ShowElimPlankEffect then plays one of two endings: a
 * strike-out that ends with the object destroyed, or a strike animation followed by the bag flying
 * to a level target slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using QuabeRex.Actions;
using Spine.Unity;
using UnityEngine.UI;

public class ElementPillowBagView : Element
{
    /// <summary>
    /// Animation names are shared by the front and back skeletons, and each play call in this class
    /// sends the same name to both.
    /// </summary>
    public const string ANIM_NAME_COLLECT = "in";
    public const string ANIM_NAME_CLICK = "click";
    public const string ANIM_NAME_ELIM = "strike_show";
    public const string ANIM_NAME_ELIM_FLYING = "flying";
    public const string ANIM_NAME_ELIM_NO_COLLECT = "strike_out";
    /// <summary>
    /// Delay in seconds before the label shows a new remaining count, and again before an emptied
    /// label is cleared.
    /// </summary>
    const float TargetDelayUpdateTime = 0.2f;
    /// <summary>
    /// Seconds returned by ShowElimPlankEffect when the bag is collected, so the caller can wait
    /// for the whole strike-and-fly sequence.
    /// </summary>
    const float ANIM_NAME_ELIM_TIME = 1.8f;
    /// <summary>
    /// Length of the strike-out animation. It is the return value for the non-collecting case and
    /// also the wait before a collected bag starts flying in ShowCollectAnim.
    /// </summary>
    const float ANIM_NAME_ELIM_NO_COLLECT_TIME = 1.467f;
    /// <summary>
    /// Wait between reaching the target count and asking the engine to remove the bag.
    /// </summary>
    const float DelayRemovePillowBagTime = 0.5f;
    /// <summary>
    /// There is one front skeleton, one back skeleton and one counter label per supported width.
    /// InitView copies the matching trio into the unsuffixed fields below and deactivates the
    /// skeletons for the other widths.
    /// </summary>
    [SerializeField]
    SkeletonAnimation _frontBagSpineX3;
    [SerializeField]
    SkeletonAnimation _frontBagSpineX4;
    [SerializeField]
    SkeletonAnimation _frontBagSpineX5;
    [SerializeField]
    SkeletonAnimation _backBagSpineX3;
    [SerializeField]
    SkeletonAnimation _backBagSpineX4;
    [SerializeField]
    SkeletonAnimation _backBagSpineX5;
    [SerializeField]
    private Text _targetNumX3;
    [SerializeField]
    private Text _targetNumX4;
    [SerializeField]
    private Text _targetNumX5;
    /// <summary>
    /// These are the active skeletons and label for this bag's width. Only InitView sets them, so
    /// every later method relies on InitView having run with colSpan 3, 4 or 5.
    /// </summary>
    SkeletonAnimation _frontBagSpine;
    SkeletonAnimation _backBagSpine;

    Text _targetNum;
    ElementModel _pillowBagModel;

    /// <summary>
    /// Number of items needed, copied from the model's targetNum in InitView.
    /// </summary>
    [HideInInspector]
    public int targetCount;

    /// <summary>
    /// Items collected so far; AddTarget keeps it from passing targetCount.
    /// </summary>
    [HideInInspector]
    public int currentCount;

    protected override void InitView()
    {
        // The cast yields null for a model of another type. In that case the method logs and
        // returns before base.InitView, leaving every view field unset.
        _pillowBagModel = model as ElementModel;
        if (_pillowBagModel == null)
        {
            MTDebug.LogError("model 不是一个 正确的 PillowBagModel");
            return;
        }
        else
        {
            switch (_pillowBagModel.colSpan)
            {
                case 3:
                    _frontBagSpine = _frontBagSpineX3;
                    _backBagSpine = _backBagSpineX3;
                    _targetNum = _targetNumX3;
                    break;
                case 4:
                    _frontBagSpine = _frontBagSpineX4;
                    _backBagSpine = _backBagSpineX4;
                    _targetNum = _targetNumX4;
                    break;
                case 5:
                    _frontBagSpine = _frontBagSpineX5;
                    _backBagSpine = _backBagSpineX5;
                    _targetNum = _targetNumX5;
                    break;
                default:
                    MTDebug.LogError("枕头袋子的宽度值不对：colSpan:" + _pillowBagModel.colSpan);
                    break;
            }
            // Only the front skeleton is listened to; OnFrontAnimComplete destroys the bag when
            // its strike-out finishes.
            _frontBagSpine.AnimationState.Complete += OnFrontAnimComplete;
        }
        base.InitView();
        // Exactly one front and one back width variant stays active, the one matching colSpan.
        _frontBagSpineX3.gameObject.SetActive(_pillowBagModel.colSpan == 3);
        _frontBagSpineX4.gameObject.SetActive(_pillowBagModel.colSpan == 4);
        _frontBagSpineX5.gameObject.SetActive(_pillowBagModel.colSpan == 5);
        _backBagSpineX3.gameObject.SetActive(_pillowBagModel.colSpan == 3);
        _backBagSpineX4.gameObject.SetActive(_pillowBagModel.colSpan == 4);
        _backBagSpineX5.gameObject.SetActive(_pillowBagModel.colSpan == 5);
        targetCount = _pillowBagModel.targetNum;
        // The label starts at the full target and counts down as AddTarget is called.
        _targetNum.text = targetCount.ToString();
        ShowTargetSkin();
    }

    /// <summary>
    /// Runs for every completed animation on the front skeleton but acts only on the strike-out, so
    /// the non-collecting removal ends with the object deactivated and destroyed.
    /// </summary>
    void OnFrontAnimComplete(Spine.TrackEntry trackEntry)
    {
        if (trackEntry.animation.name == ANIM_NAME_ELIM_NO_COLLECT)
        {
            this.gameObject.SetActive(false);
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Builds the skin name from the integer values of the target colors. A single color gives its
    /// number alone, and two colors give the smaller and the larger joined by an underscore, so
    /// colors 5 and 2 in either order both give "2_5".
    /// </summary>
    void ShowTargetSkin() {
        string skinName = string.Empty;
        if (_pillowBagModel.targetColor == ElementColor.None || _pillowBagModel.targetColor2 == ElementColor.None)
        {
            if (_pillowBagModel.targetColor != ElementColor.None)
            {
                skinName += (int)_pillowBagModel.targetColor;
            }
            else
            {
                skinName += (int)_pillowBagModel.targetColor2;
            }
        }
        else
        {
            int min = Mathf.Min((int)_pillowBagModel.targetColor,(int)_pillowBagModel.targetColor2);
            int max = Mathf.Max((int)_pillowBagModel.targetColor, (int)_pillowBagModel.targetColor2);
            skinName += min+"_"+max;
        }
        if (!string.IsNullOrEmpty(skinName))
        {
            _frontBagSpine.Skeleton.SetSkin(skinName);
        }
    }

    /// <summary>
    /// Front and back play the same one-shot click so the two layers stay in step.
    /// </summary>
    public override void ShowClickAnim()
    {
        SpineUtil.PlayAnim(_frontBagSpine, ANIM_NAME_CLICK);
        SpineUtil.PlayAnim(_backBagSpine, ANIM_NAME_CLICK);
    }

    /// <summary>
    /// Spawns a trail effect beside flyView, under the same parent and at the same local position,
    /// and sends it toward target slot index along the given curve index with a 1 second argument.
    /// </summary>
    protected void ShowCollectFlyEffect(GameObject flyView,int index,int curveIndex)
    {
        //显示飞行动画
        string effectPath = "Effects/Particle/target/target_flying2";
        GameObject go = AssetUtility.InstantiatePrefab(effectPath);
        go.transform.SetParent(flyView.transform.parent);
        go.transform.localPosition = flyView.transform.localPosition;
        EffectController.Current.ItemFlyToTargetByAnimCurve(go, index,false, 1f, curveIndex);
    }

    /// <summary>
    /// Played on each successful AddTarget.
    /// </summary>
    void ShowCollectElementEffect()
    {
        SpineUtil.PlayAnim(_frontBagSpine, ANIM_NAME_COLLECT);
        SpineUtil.PlayAnim(_backBagSpine, ANIM_NAME_COLLECT);
    }

    /// <summary>
    /// After the delay, shows targetCount minus currentCount. Once that reaches zero the label is
    /// emptied after a second delay: with target 3 and currentCount 3 it shows "0" for 0.2 s, then
    /// blank.
    /// </summary>
    IEnumerator DelayUpdateTargeNumDisplay()
    {
        yield return new WaitForSeconds(TargetDelayUpdateTime);
        int currentNum = targetCount - currentCount;
        _targetNum.text = currentNum.ToString();
        if (currentNum <= 0)
        {
            yield return new WaitForSeconds(TargetDelayUpdateTime);
            _targetNum.text = string.Empty;
        }
    }

    /// <summary>
    /// Removal goes through the engine command with this bag's model once the delay has passed.
    /// </summary>
    IEnumerator DelayRemovePillowBag()
    {
        yield return new WaitForSeconds(DelayRemovePillowBagTime);
        Engine.Instance.RemovePillowBagCmd(_pillowBagModel);
    }

    /// <summary>
    /// Maps a collected element color to a particle tint, each with the same 0.796 alpha; any color
    /// not listed gets white.
    /// </summary>
    Color GetEffectColor(ElementColor elementColor)
    {
        switch (elementColor)
        {
            case ElementColor.Red:
                return new Color(0.73f, 0.196f, 0.1176f,0.796f);
            case ElementColor.Blue:
                return new Color(0.0235f, 0.5529f, 0.8745f, 0.796f);
            case ElementColor.Yellow:
                return new Color(0.949f, 0.8196f, 0f, 0.796f);
            case ElementColor.Brown:
                return new Color(0.902f, 0.353f,0f, 0.796f);
            case ElementColor.Green:
                return new Color(0.1176f, 0.5569f, 0.0235f, 0.796f);
            case ElementColor.Popcorn:
                return new Color(0.894f, 0.1686f, 0.451f, 0.796f);
            case ElementColor.Purple:
                return new Color(0.0f, 0.0196f, 0.57251f, 0.796f);
            default:
                return Color.white;
        }
    }

    /// <summary>
    /// Plays the click animation instead of a jump. _isJumping blocks repeat calls for 0.3 s, after
    /// which the queued action clears it.
    /// </summary>
    public override void ShowJump(bool toLeft, float jumpHeightScale)
    {
        if (_isJumping) { return; }
        _isJumping = true;
        this.RunActions(
                  new MTDelayTime(0.3f)
                  , new MTCallFunc(() =>
                  {
                      _isJumping = false;
                  })
                  );
        ShowClickAnim();
    }


    /// <summary>
    /// Counts one collected item. When there is no target or it is already met, the label is
    /// blanked and nothing else happens. Otherwise the count rises and the delayed label refresh
    /// runs; the call that makes currentCount equal targetCount also starts the delayed removal.
    /// With target 2, the second call schedules removal and a third call only blanks the label.
    /// </summary>
    public void AddTarget() {
        if (targetCount <= 0 || currentCount >= targetCount)
        {
            _targetNum.text = string.Empty;
            return;
        }
        currentCount++;

        StopCoroutine(DelayUpdateTargeNumDisplay());
        StartCoroutine(DelayUpdateTargeNumDisplay());

        if (currentCount == targetCount)
        {
            StartCoroutine(DelayRemovePillowBag());
        }

        ShowCollectElementEffect();

    }

    /// <summary>
    /// This sequence runs on this GameObject. After the strike-out length, the bag is reactivated,
    /// moved to its saved position pulled 0.2 toward the camera in z, and set to loop the flying
    /// animation on both layers. Then, with no extra delay, it flies by curve 0 to the target slot
    /// at index together with a trail effect.
    /// </summary>
    public void ShowCollectAnim(int index)
    {
        TargetModel targetModel = LevelController.Current.level.targets[index];
        //飞行道具是所有道具的高层渲染(排除其他飞行类的道具)
        Vector3 flyViewPos = this.transform.position + new Vector3(0f, 0f, -0.2f);
        // The position is captured now, before the delay, so the bag flies from where it stood
        // when the strike began.
        int curveIndexUsed = 0;
        float playAnimTime = ANIM_NAME_ELIM_NO_COLLECT_TIME;//耗材消失动画时间
        float flyingDelayTime = 0;//飞行时间补偿
        this.gameObject.RunActions(
                  new MTDelayTime(playAnimTime)
                  , new MTCallFunc(() =>
                  {
                      if (this.gameObject != null)//执行到, 此时此刻道具是否被销毁
                      {
                          this.gameObject.SetActive(true);
                          this.gameObject.transform.position = flyViewPos;
                      }
                      SpineUtil.PlayAnim(_frontBagSpine, ANIM_NAME_ELIM_FLYING,true);
                      SpineUtil.PlayAnim(_backBagSpine, ANIM_NAME_ELIM_FLYING,true);
                  })
                  , new MTDelayTime(flyingDelayTime)
                  , new MTCallFunc(() =>
                  {
                      if (this.gameObject != null)
                      {
                          EffectController.Current.ItemFlyToTargetByAnimCurve(this.gameObject, index, false, 0f, curveIndexUsed, null,true, false);
                          ShowCollectFlyEffect(this.gameObject,index, curveIndexUsed);
                      }
                  })
                  );

    }

    /// <summary>
    /// Raises the bag to z -20 and moves both skeletons' renderers to the AboveGrid sorting layer,
    /// plays the full-target sound and returns how long the effect lasts. A negative targetIndex
    /// means the bag is not collected: it strikes out, clears its label and is destroyed on
    /// completion. Any other index plays the strike animation and starts the flight to that target
    /// slot.
    /// </summary>
    public float ShowElimPlankEffect(int targetIndex)
    {
        this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, - 20);
        var render = _frontBagSpine.gameObject.GetComponentInChildren<Renderer>();
        if (render != null)
        {
            render.sortingLayerName = "AboveGrid";
        }
        render = _backBagSpine.gameObject.GetComponentInChildren<Renderer>();
        if (render != null)
        {
            render.sortingLayerName = "AboveGrid";
        }
        SoundManager.Instance.PillowTargetFull();

        if (targetIndex < 0)//不收集的时候
        {
            SpineUtil.PlayAnim(_frontBagSpine, ANIM_NAME_ELIM_NO_COLLECT);
            SpineUtil.PlayAnim(_backBagSpine, ANIM_NAME_ELIM_NO_COLLECT);
            _targetNum.text = string.Empty;
            return ANIM_NAME_ELIM_NO_COLLECT_TIME;
        }
        else
        {
            SpineUtil.PlayAnim(_frontBagSpine, ANIM_NAME_ELIM);
            SpineUtil.PlayAnim(_backBagSpine, ANIM_NAME_ELIM);

            ShowCollectAnim(targetIndex);
            return ANIM_NAME_ELIM_TIME;
        }
    }

    public void ShowCollectParticle(ElementColor color)
    {
        // The prefab path is suffixed with colSpan, so a four-wide bag loads the variant ending in
        // 4. The second argument grows with width: 0.5 for colSpan 3, 1.0 for 4 and 1.5 for 5.
        string effectPath = "Effects/Particle/PillowBag/PillowBag_in_2X" + _pillowBagModel.colSpan;
        GameObject particleGo = EffectController.Current.ShowEffectAndDestroy(effectPath, 0.5f * (_pillowBagModel.colSpan - 2), 1.1f, 0, 1,1,this.transform);
        if (particleGo != null)
        {
            // When the effect is created, it is placed at local z 0.3 under this transform. Two
            // nested particle systems, found by fixed child paths, then get their start color set
            // by GetEffectColor for the collected color.
            particleGo.transform.localPosition = new Vector3(particleGo.transform.localPosition.x,particleGo.transform.localPosition.y, 0.3f);
            //修改颜色
            ParticleSystem yumao_1_Particle = particleGo.transform.Find("yumao_1/zhongxinguang").GetComponent<ParticleSystem>();
            ParticleSystem yumao_1_2_Particle = particleGo.transform.Find("yumao_1/zhongxinguang/zhongxinwu").GetComponent<ParticleSystem>();

            var textureSheetAnimation = yumao_1_Particle.main;
            textureSheetAnimation.startColor = GetEffectColor(color);

            var textureSheetAnimation2 = yumao_1_2_Particle.main;
            textureSheetAnimation2.startColor = GetEffectColor(color);
        }
    }
}
