/// <summary>
/// Nineteen members counted from an explicit zero, so genNum, the last member, holds eighteen.
/// </summary>
public enum KeyMechanismEnum
{
    name = 0,
    id,
    hp,
    layer,
    color,
    swapable,
    moveable,
    matchable,
    sideable,
    singledestruct,
    bombable,
    aboveElim,
    underElim,
    blockColor,
    blockBomb,
    elimEff,
    genElem,
    turnAction,
    genNum
}
