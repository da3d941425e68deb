/*
 * Eliminating an animal ball runs a visual flight and a delayed cell elimination on separate
 * timers of equal length. At Start, a ball prefab moves, shrinks and rotates from the given start
 * position to the target cell over flyTime, then hides and shows a bomb effect with "+score" text.
 * Update counts elapsed time and, once it reaches the same flyTime, Bomb shakes the camera,
 * eliminates the cell with the Bomb source and starts the side eliminate and side shake passes.
 * Done records one more bomb explosion in the level log.
 */
using UnityEngine;
using QuabeRex.Actions;

public class ElimAnimalBallCmd : BaseCommand {

    protected GridModel _gridModel;
    protected Grid _gridView;
    protected ElementModel _element;
    protected int _power;

    protected int _cornerSize = 1;

    protected float _timeCount;
    private float _bomeDelayTime = 1f;
    private float _flyDelayTime = 0.1f;
    private bool _bombDone;
    private GridPosition _pos;
    private CellModel _cell;
    private Vector3 _startPos;
    private int _scoreOneBall;
    
    public ElimAnimalBallCmd(CellModel cell, int scoreOneBall,Vector3 startPos, float flyTime) {
        _scoreOneBall = scoreOneBall;
        _gridModel = LevelController.Current.level.currentGrid;
        _gridView = LevelController.Current.currGridView;
        _cell = cell;
        _pos = cell.pos;
        _startPos = startPos;
        // The constructor's flyTime replaces the 1-second default, so the explosion waits exactly
        // as long as the flight animation.
        _bomeDelayTime = flyTime;
    }

    public override void Start() {
        base.Start();
            _timeCount = 0;
            _bombDone = false;
            PlayEffect();
    }

    public override void Update(float deltaTime) {
        base.Update(deltaTime);
        // This guard stops time from counting once Bomb has finished the command.
        if (_isDone) {
            return;
        }
        _timeCount += deltaTime;
        if (!_bombDone && _timeCount >= _bomeDelayTime) {
            Bomb();
            return;
        }

    }

    protected override void Done() {
        LevelController.Current.levelLog.bombExplode++;
        base.Done();
    }

    private void Bomb() {
        CameraShake.Current.StopShake();
        CameraShake.Current.StartShake(0);
        
        SoundManager.Instance.PlayAnimalBallEffectSound();
        
        var engine = Engine.Instance;
        float delay = 0.5f;
        if (_cell != null)
        {
            Engine.Instance.EliminateCell(_cell, ElimSource.Bomb, false, _gridModel.GetCellAt(_pos));
            // After elimination, the cell waits 0.5 seconds before receiving anything.
            Engine.Instance.SetCellRecvDelayTime(_cell, delay);
        }

        _bombDone = true;
        _timeCount = 0;
        
        // The position is queued for side shake before the side eliminate and side shake passes
        // start.
        Engine.Instance.TryAddSideShake(_pos);
        Engine.Instance.StartSideEliminate();
        Engine.Instance.StartSideShake();

        Done();
    }

    private void PlayEffect() {

        var flyEffect = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/Activity/AnimalBallEvent/LevelAnimalFlyBall.prefab");
        flyEffect.transform.position = _startPos;
        flyEffect.transform.localScale = Vector3.one;
        var scale = LevelController.Current.boardScale;

        var spawnAction = new MTSpawn(
              new MTMoveTo(_bomeDelayTime, new Vector3(_pos.col * scale, _pos.row * scale, -20f)),
              new MTScaleTo(_bomeDelayTime, 0.5f, 0.5f, 1f),
              new MTRotateTo(_bomeDelayTime, new Vector3(0f, 0f, MTRandom.GetRandomFloat(0f, 90f)))
            );
        
        flyEffect.RunActions(spawnAction,
            new MTCallFunc(() => {
                flyEffect.SetActive(false);
                EffectController.Current.ShowEffectAndDestroy("Assets/Art/AbResources/Activity/AnimalBallEvent/LevelAnimalBallBombEffect.prefab",
                    new Vector3(_pos.col, _pos.row, 0));
                LevelController.Current.uiEffectContainer.ShowUI("+" + _scoreOneBall, LevelController.Current.uiEffectContainer.canvasAboveGrid_50, "Assets/Art/AbResources/Activity/AnimalBallEvent/AnimalBallText.prefab",new Vector3(_pos.col, _pos.row, 0), 4, 1f);
            })
        );
    }
}
