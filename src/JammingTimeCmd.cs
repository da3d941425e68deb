/*
 * Replaces one element with another after a delay, in two timed steps. The constructor sets the
 * first delay from animTime, clamped to at least 0. When it runs out, StartReplace swaps the model
 * through the engine and plays an animation, sound or particle chosen by type or source, plus an
 * optional score popup. The next expiry of the remaining time calls Done. Climber targets and
 * popcorn-bucket sources go through the bake-element replacement, and all others through the plain
 * one.
 */
using QuabeRex.Actions;
using QuabeRex.Utils;
using UnityEngine;

public class JammingTimeCmd : BaseCommand
{
    /// <summary>
    /// 触发源，目前用于编辑器的计数统计
    /// </summary>
    public enum Source
    {
        Undefined = 0,
        PopcornBucket = 1,
        JammingTime = 2,
        BakeEventCake = 3,
    }
    
    ElementModel _rawElement;

    ElementModel _newElement;

    Grid _grid;

    bool _showScore;

    bool _destroyOld;

    /// <summary>
    /// 缓冲倒计时
    /// </summary>
    float _timeCount;

    /// <summary>
    /// 触发源
    /// </summary>
    private Source _source;

    /// <summary>
    /// 1 means the replacement is still pending. 2 means it has run and the command is waiting to
    /// finish.
    /// </summary>
    int _step = 0;
    
    public JammingTimeCmd(ElementModel rawElement, ElementModel newElement, float animTime, bool showScore = true, Source source = Source.Undefined)
    {
        _showScore = showScore;
        _rawElement = rawElement;
        _newElement = newElement;
        _grid = LevelController.Current.currGridView;
        _destroyOld = true;
        // Init Anim Time
        _timeCount = Mathf.Max(0, animTime);
        _step = 1;
        _source = source;
    }

    public override void Start()
    {
        base.Start();
        Init();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        // The timer is not reset between steps, so unless StartReplace sets a new time, the step-2
        // check passes on the next update. Example: animTime 0.25 with 0.1 s ticks replaces on the
        // third tick and finishes on the fourth.
        _timeCount -= deltaTime;
        if (_timeCount <= 0)
        {
            if (_step == 1)
            {
                StartReplace();
                _step = 2;       
            }
            else if (_step == 2)
            {
                Done();    
            }          
        }
    }

    void Init()
    {
        _destroyOld = true;
        // Climber targets pass false as the destroy flag, so the old element is kept.
        if(_newElement.type == ElementType.Climber)
        {
            _destroyOld = false;
        }
    }

    void StartReplace()
    {
        _grid.ShakeCurtain(_grid.model.GetCellAt(_rawElement.position));

        LevelController.Current.OnCollectEleForInspiration(_rawElement); // 原素材引发的材料蓄力

        bool clopenMode = false;
        // The bake-element path returns a flag. When it is true for a climber, the balloon
        // animations below are skipped and the generic bomb particle is shown instead.
        if (_source == Source.PopcornBucket || _newElement.type == ElementType.Climber)
        {
            clopenMode = Engine.Instance.ReplaceElementForBakeElement(_rawElement, _newElement, _destroyOld); // 原素材引发的新素材产生
        }
        else
        {
            Engine.Instance.ReplaceElement(_rawElement, _newElement, _destroyOld); // 原素材引发的新素材产生
            if (_source == Source.JammingTime)
            {
                LevelSkipBar.Instance.OnJammingBombReplacedOne();
            }
        }


        Element effectView = LevelController.Current.currGridView.GetElement(_newElement);
        bool destroyParticle = true;
        if (effectView != null)
        {
            if (_newElement.type == ElementType.Climber)
            {
                if (clopenMode == false)
                {
                    var oldElementView = _grid.GetElement(_rawElement);
                    effectView.ShowAnim("Balloon_generate");
                    effectView.AddAnim("Balloon_still", true);
                    oldElementView.ShowAnim("change_balloon");
                    destroyParticle = false;
                }
            }
            else if (_newElement.type == ElementType.Bomb)
            {
                // Sub-type 4 plays the colour-bomb sound, and any other sub-type plays the
                // striped-bomb sound.
                if (_newElement.subType == 4)
                {
                    SoundManager.Instance.CreateColorBomb();
                }
                else
                {
                    SoundManager.Instance.CreateStripedBomb();
                }
                effectView.ShowBombAnim();
                // 活动C统计
                if (_source == Source.JammingTime)
                {
                    LevelController.Current.levelLog.AddOneBombForEventC();
                    EffectController.Current.ShowCollectBombEffetForActivity(effectView);
                }
            }
            else if (_source == Source.PopcornBucket)
            {
                if (_newElement.isMarkedJelly)
                {
                    effectView.ShowAnim("PopcornBucketReplace");
                }
                else
                {
                    effectView.ShowAnim("arrived");  
                }
               
                destroyParticle = false;
                // Popcorn replacements set a fresh 0.45 s wait from this point before Done.
                _timeCount = 0.45f;
            }
            else if (_source == Source.BakeEventCake)
            {
                effectView.ShowAnim("change");
                Vector3 pos = new Vector3(_newElement.col, _newElement.row, -1);
                EffectController.Current.ShowEffectAndDestroy("Effects/Particle/activity/activity_bake_change",pos);
                destroyParticle = false;
            }
        }
        
        // Only branches that play their own effect clear this flag. Every other case, including a
        // missing view, shows the generic bomb particle at the new element's cell.
        if (destroyParticle)
        {
            Vector3 pos = new Vector3(_newElement.col, _newElement.row, -1);
            EffectController.Current.ShowEffectAndDestroy("Effects/Particle/bomb/bomb", pos);
        }
        
        if (_showScore)
        {
            // The popup is always shown with a score of 0, in the new element's colour.
            int score = 0;
            EffectController.Current.ShowElimScore(_newElement.row, _newElement.col, score,
                _newElement.color);
        }
    }

    public override string ToString()
    {
        return "RenewalElementViewCmd";
    }
}
