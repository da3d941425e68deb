/// <summary>
/// What a swap of two cells does: the plain match kinds come before Bomb3Single, the bomb swaps after it.
/// </summary>
public enum SwapType
{
    Normal = 0,
    Bomb3Single,
    Striped_Normal,
    Square_Normal,
    Cross_Normal,
    Color_Normal,
    Bomb_Bomb,
}
