/*
 * Animates a coin from a world position to the top bar's coin graphic and credits its value there.
 * Start spawns the coin Spine object under the UI effects holder with its show animation and a 0.8
 * s countdown. Update counts this down and then calls StartFly once, which switches to the fly
 * animation, attaches a particle and starts a curve flight. On arrival the coin goes back to the
 * pool, the value is added to the top bar unless EarlyDone was called, and the command finishes.
 */
using QuabeRex.Actions;
using QuabeRex.Utils;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// 将最初计分板上的数字飘动到最后的金币处
/// </summary>
public class FlyingCashCmd : BaseCommand
{
    private int _cashValue;     //飘动的分数
    private Vector2 _startWorldPos; 
    private float _timeCount;
    private SkeletonAnimation _anim;
    private GameObject _coinSpine;
    private bool _earlyDone;
    public FlyingCashCmd(int value, Vector2 worldPos)
    {
        _cashValue = value;
        _startWorldPos = worldPos;
    }

    public int FLyingCashValue
    {
        get { return _cashValue; }
    }

    public override void Start()
    {
        base.Start();
        _coinSpine = AssetUtility.InstantiatePrefab("Effects/Spine/Gold");
        _coinSpine.transform.position = new Vector3(_startWorldPos.x, _startWorldPos.y,0);
        _coinSpine.transform.SetParent(EffectController.Current.uiEffectsHolder, true);
        Vector2 localPos = _coinSpine.transform.localPosition;
        // Reparenting keeps the world position, so only the local z is then forced to 0.
        _coinSpine.transform.localPosition = new Vector3(localPos.x, localPos.y, 0);
        _anim = _coinSpine.GetComponent<SkeletonAnimation>();
        _anim.AnimationName = "show";  //显示金币
        _timeCount = 0.8f;
    }

    public override void Update(float deltaTime)
    {
        base.Update(deltaTime);
        if (_timeCount > 0)
        {
            _timeCount -= deltaTime;
            if (_timeCount > 0)
            {
                return;
            }
            StartFly();
            // Setting -1 stops the countdown branch from running again after the flight starts.
            _timeCount = -1;
        }
    }

    private void StartFly()
    {
        Vector2 endWorldPos = LevelTopBar.Current.CoinGraphic.transform.position;
        _anim.AnimationName = "fly";   //飞行动画
        float duration = 1.5f;
        GameObject particle = AssetUtility.InstantiatePrefab("Effects/Particle/Gold/Gold_flying");
        particle.transform.SetParent(_coinSpine.transform,false);
        // The curve takes the world-space offset from the start position to the coin graphic, over
        // 1.5 s.
        Vector3 offset = endWorldPos - _startWorldPos;
        AnimCurveInfo curveInfo = new AnimCurveInfo(_coinSpine,offset.x,offset.y,1.0f,1.0f,duration);
        curveInfo.endCallBack = OnArrived;
        AnimCurveManager.Current.CurveFlyTo(curveInfo,"GoldFlyCurve");
    }

    /// <summary>
    /// 到达目标点后，提前将金币飞跃去到积分
    /// </summary>
    private void OnArrived()
    {
        AssetUtility.PoolDestroy(_coinSpine, 0f);
        if (!_earlyDone)
        {
            LevelTopBar.Current.AddCash(_cashValue);
        }
        // Once the coin has landed, FLyingCashValue reads 0 whether or not cash was added.
        _cashValue = 0;
        Done();
    }

    public void EarlyDone()
    {
        // Only stops the value from being added on arrival. The flight and Done still happen.
        _earlyDone = true;
    }
    
}
