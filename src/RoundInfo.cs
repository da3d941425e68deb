/// <summary>
/// Holds per-round state for the match engine: step counts rounds, and the other fields are flags
/// and counters that let each board effect act only once per round. Start increments step at the
/// beginning of a round; End clears the once-per-round flags and counters and resets shuffleType to
/// Normal, but leaves step untouched so it keeps counting across rounds.
/// </summary>
public class RoundInfo
{
    public int step;
    public bool isHoneyJarCreate;           // 此回合是否已经生成过蜂蜜罐
    public bool isFlyMobActioned;           // 会飞的怪物是否已经行动过，会飞的怪物同一个回合只能飞行一次
    public bool isBubbleMoved;              // 泡泡是否已经向上移动
    public bool isClimberMoved;             // 攀爬怪物是否已经向上移动
    public bool isClimberGenerated;             //回合中输送带是否已经释放攀爬怪[如果没有animalbegan更容易短路]
    public bool isCottonSprawled;           // 是否已经蔓延过棉花糖
    public bool isCottonEliminated;         // 棉花糖被消除时进行判断
    public bool isDyeRugsTakEffect;         // 毒地毯是否产生过效果
    public bool isConveyorMoved;            // 是否已经向上推过传送带
    public bool isCameraMoved;              // 本回合是否已经执行摄像机移动
    public bool isPirateAttack;             // 海盗攻击本回合是否已经执行
    public bool isAlternaterChanged;        // 冰箱计数器切换状态是否已经执行
    public bool isTriggerJam;               // 本回合是否已经执行了过Jam吗
    public bool isTriggerPopcorn;           // 本回合是否已经执行了过popcorn吗
    public bool isTriggerBubble;            // 本回合是否执行过触发bubble
    public bool isTriggerOutBubble;         // 本回合是否执行过触发脱离泡泡的操作
    public int collapseTimes;               // 在一次消除中可能会消除出多个可坍塌的，所以要记录次数
    public bool isLittleMushroomGrowuped;   // 小蘑菇是否已经进行这一回合的成长操作
    public bool isAnyBombExploded;          // 是否已经发生爆炸
    public bool isClockChecked;             // 对于闹钟缺陷添加的变量
    /// <summary>
    /// Reset to 0 by End along with collapseTimes.
    /// </summary>
    public int jammingTimeAutoBombTimes;
    public bool isCuckooClockCountDown;
    public bool isTelephoneRinged;
    public bool isCurtainSwitched;          // 窗帘是否进行切换
    public ShuffleType shuffleType;         // 元素是否发生了shuffle
    public bool isSnowBallTriggered;        // 小雪人动作是否触发
    public bool isAnimalBallTriggered;        // 小动物动作是否触发
    public bool isUsedPropThisRound;
    public bool isSwapDoneThisRound;

    public RoundInfo()
    {
        step = 0;
    }

    public void Start()
    {
        // step starts at 0, so the first Start makes it 1.
        step += 1;
    }

    public void End()
    {
        // Every flag returns to false and both counters to 0 here, so a field added to this class
        // must also be reset here or it carries over into the next round.
        isFlyMobActioned = false;
        isHoneyJarCreate = false;
        isBubbleMoved = false;
        isClimberMoved = false;
        isClimberGenerated = false;
        isCottonSprawled = false;
        isCottonEliminated = false;
        isDyeRugsTakEffect = false;
        isConveyorMoved = false;
        isCameraMoved = false;
        isTriggerJam = false;
        isTriggerPopcorn = false;
        isTriggerBubble = false;
        isTriggerOutBubble = false;
        isPirateAttack = false;
        isAlternaterChanged = false;
        isLittleMushroomGrowuped = false;
        isAnyBombExploded = false;
        isClockChecked = false;
        isCuckooClockCountDown = false;
        isTelephoneRinged = false;
        isCurtainSwitched = false;
        isSnowBallTriggered = false;
        isAnimalBallTriggered = false;
        isUsedPropThisRound = false;
        isSwapDoneThisRound = false;
        collapseTimes = 0;
        jammingTimeAutoBombTimes = 0;
        shuffleType = ShuffleType.Normal;
    }
}
