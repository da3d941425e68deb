/*
 * Detonates a single snowball cell. Start plays the burst effect, a "+score" label and a sound.
 * 0.2 s later, Update calls Bomb, which shakes the camera and eliminates the cell as a bomb hit
 * with a receive delay. Bomb then queues a side shake, starts the side passes and finishes the
 * command. Done also adds one to the level log's exploded-bomb count.
 */
using QuabeRex.Actions;
using UnityEngine;

public class ElimSnowBallCmd : BaseCommand
{
    protected GridModel _gridModel;
    protected Grid _gridView;
    protected ElementModel _element;
    protected int _power;

    protected float _timeCount;

    private bool _bombDone;
    private GridPosition _pos;
    private CellModel _cell;
    private int _scoreOneBall;
    protected int _cornerSize = 1;
    /// <summary>
    /// The 1 here is replaced by 0.2 in Start, which is the delay actually used.
    /// </summary>
    private float _bomeDelayTime = 1f;

    public ElimSnowBallCmd(CellModel cell, int scoreOneBall)
    {
        _scoreOneBall = scoreOneBall;
        _gridModel = LevelController.Current.level.currentGrid;
        _gridView = LevelController.Current.currGridView;
        _cell = cell;
        // Bomb passes the cell found at _pos as the source cell of its own elimination.
        _pos = cell.pos;
    }

    public override void Start()
    {
        base.Start();
        _timeCount = 0;
        _bomeDelayTime = 0.2f;
        _bombDone = false;
        PlayEffect();
        SoundManager.Instance.PlaySnowBallSound();
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);

        // After Bomb has finished the command, later ticks do nothing.
        if (_isDone)
            return;

        this._timeCount += deltaTime;
        if (!_bombDone)
        {
            if (this._timeCount >= _bomeDelayTime)
            {
                Bomb();
            }
        }
    }

    protected override void Done()
    {
        LevelController.Current.levelLog.bombExplode++;
        base.Done();
    }

    private void Bomb()
    {
        CameraShake.Current.StopShake();
        CameraShake.Current.StartShake(0);

        var engine = Engine.Instance;

        float receiveDelayTime = GameConfig.SNOW_BALL_EXPLODE_RECV_DELAY;

        if(_cell!=null)
        {
            Engine.Instance.EliminateCell(_cell, ElimSource.Bomb, false,_gridModel.GetCellAt(_pos));
            Engine.Instance.SetCellRecvDelayTime(_cell, receiveDelayTime);
        }

        _bombDone = true;
        _timeCount = 0;

        // The shake around _pos is queued before both side passes are started.
        Engine.Instance.TryAddSideShake(_pos, null, 0.1f, 0.2f);
        Engine.Instance.StartSideEliminate();
        Engine.Instance.StartSideShake();

        Done();
    }


    private void PlayEffect()
    {

        var snowBallBombEffect = "Assets/Art/AbResources/Activity/DailyEventSnowBall/LevelSnowBallBombEffect.prefab";

        EffectController.Current.ShowEffectAndDestroy(snowBallBombEffect, new Vector3(_pos.col, _pos.row, 0), 0f, 2f, 1f, null, null, 12345f, null);
        LevelController.Current.uiEffectContainer.ShowUI(
                "+" + this._scoreOneBall.ToString(),
                LevelController.Current.uiEffectContainer.canvasAboveGrid_50,
                "Assets/Art/AbResources/Activity/DailyEventSnowBall/SnowBallText.prefab",
                new Vector3(_pos.col, _pos.row, 0),4f
            );
    }
}
