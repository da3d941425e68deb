/*
 * Drives a red carpet addition through a state machine: None, Still, two scrolling stages,
 * Eliminate and Destoryed. Each state change resets a timer, sets which corner flags are active
 * and asks the shared smooth grid to redraw this cell. The view registers with that grid on init
 * and unregisters when the model dies. Eliminate moves on to Destoryed after 0.6 s, and a collect
 * fly also ends in Destoryed.
 */
using UnityEngine;
using System.Linq;
using QuabeRex.Actions;
using QuabeRex.Utils;
using Random = UnityEngine.Random;

public class RedCarpetAddition : Addition
{
    [HideInInspector]
    public enum State
    {
        None,
        Still,
        ScrollingPart1,
        ScrollingPart2,
        Eliminate,
        Destoryed
    }
    private RedCarpetSmoothGrid _redCarpetSmoothGrid;
    private bool _leftToRight;    //red carpet is come from left or right;
    private State _state;
    [HideInInspector]
    public float _stateTime;

    public State state
    {
        get { return _state; }
    }
    protected override void InitView()
    {
        base.InitView();
        SetState(State.None);
        _redCarpetSmoothGrid = LevelController.Current.CurRedCarpetSmoothGrid;
        _redCarpetSmoothGrid.AddView(_model.position, this);
    }
    /// <summary>
    /// Left empty, so the type- and hp-based skin choice of Addition never applies to carpets.
    /// </summary>
    protected override void UpdateAnimSkin(string animName = null, bool loop = false, float startTime = 0f)
    {
        
    }
    /// <summary>
    /// Handles the event hp change.
    /// </summary>
    public override void OnHPChange()
    {
        // Unlike the base, this reacts only to death and never calls the base refresh: it
        // recycles, leaves the grid map and unregisters from the smooth grid.
        if (_model.isDead)
        {
            OnRecycled();
            LevelController.Current.currGridView.RemoveFromMap(this);
            _redCarpetSmoothGrid.RemoveView(_model.position);
        }
    }

    private void Update()
    {
        _stateTime += Time.deltaTime;
        if(state == State.Eliminate && _stateTime > 0.6f)
        SetState(State.Destoryed);
    }

    public void BeginScroll()
    {
        // Starts the first scroll stage only from None, Eliminate or Destoryed; a carpet that is
        // already still or scrolling is left alone.
        if (state == State.Still || state == State.ScrollingPart1 || state == State.ScrollingPart2)
            return;

        SetState(State.ScrollingPart1);
    }

    public void ScrollPart2(bool leftToRight)
    {
        if(state == State.Still)
            return;

        // Scrolling left to right turns on the two right-side corners; otherwise the two left-side
        // corners are turned on.
        if (leftToRight)
        {
            rightDownActive = true;
            rightUpActive = true;
        }
        else
        {
            leftDownActive = true;
            leftUpActive = true;
        }
        
        _redCarpetSmoothGrid.UpdateView(model.position);
        SetState(State.ScrollingPart2);
    }

    public override bool ShowCollectAnim(int index)
    {
        // A negative index means the crush finished without a target, so the carpet shows its
        // child node and enters Eliminate instead of flying.
        if (index < 0)
        {
            // just finish crush, can't collect;
            // but can replace;
            childNode.gameObject.SetActive(true);
            SetState(State.Eliminate);
            return false;
        }
        var view = this;
        var effect = EffectController.Current;
        {
            view.childNode.gameObject.SetActive(true);
            
            // 播放动画
            base.ShowAnim("flying", false, 0f, true);

            effect.ItemFlyToTargetByAnimCurve(gameObject, index, false, 0, 0,() =>
            {
                CollectFlyOver();
            });
            return true;
        }
    }

    private void CollectFlyOver()
    {
        SetState(State.Destoryed);
    }

    public void ScrollDown()
    {
        SetState(State.Still);
    }

    public void SetState(State s)
    {
        // Setting the current state again is ignored, so effects and the timer do not restart.
        if ( state == s ) return;
        
        _state = s;
        _stateTime = 0f;
        switch ( state )
        {
            case State.Eliminate:
                ShowAnim( "eliminate" );
                EffectController.Current.ShowEffectAndDestroy("Effects/Particle/carpet/carpet_eliminate",
                    transform.localPosition, 0, 2.0f, 1.0f);
                break;
            case State.Destoryed:
                AssetUtility.PoolDestroy( pooledObj );
                // The pooled object is returned first, and the game object is destroyed separately
                // only when it is not the pooled object itself.
                if ( pooledObj != gameObject ) Destroy( gameObject );
                break;
            case State.Still:
                leftDownActive = true;
                leftUpActive = true;
                rightDownActive = true;
                rightUpActive = true;
                _redCarpetSmoothGrid.UpdateView(model.position);
                break;
            case State.ScrollingPart1:
                leftDownActive = false;
                leftUpActive = false;
                rightDownActive = false;
                rightUpActive = false;
                _redCarpetSmoothGrid.UpdateView(model.position);
                break;
        }
    }
}
