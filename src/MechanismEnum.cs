/// <summary>
/// Twenty members counted from an explicit zero, so Firework, the last, holds nineteen; inserting
/// members shifts later values.
/// </summary>
public enum MechanismEnum
{
    Bubble = 0,
    BubbleNozzle,
    OutBubbleNozzle,
    Honey,
    HoneyJar,
    Waffle,
    CupCake,
    Pretzel,
    MusicNote,
    Jam,
    JamJar,
    PopcornBucket,
    IceLayer,
    Collection,
    Conveyor,
    FlyMob,
    Gift,
    Chocolate,
    DyeVat,
    Firework, //煙火
}
