/// <summary>
/// Jam is pinned to 7 so that values stored as numbers keep their meaning; Plank follows as 8.
/// </summary>
public enum  ItemType
{
    None = 0,
    Empty = None,//the level editor's empty target
    Collection, //加分道具
    Addition,//提示道具
    Element, //游戏元素
    Obstacle, //障碍物
    OutElement,//元素外处物品，树木 草丛
    Jam = 7,//泡泡糖
    Plank,//木板
};
