/// <summary>
/// The kind of board piece a pool serves; HopPoolsManager sizes all pools of one group together
/// from the pieces of the current level.
/// </summary>
public enum PoolGroup
{
    Default,
    Ice,
    FireWork,
    Table,
    Lamp,
    CuckooClock,
    Statue,
    Door,
    Telephone,
    Piano,
    ColorCopier,
    MagicMirror,
    Book,
    MiceBox,
    Cake,
    AntiqueBox,
    CottonCandy,
    Stone,
    Pretzel,
    Container,
    Tile,
    Invelop,
    RedCarpet,
    MarkedJelly,
}
