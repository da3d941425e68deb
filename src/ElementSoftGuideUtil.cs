/*
 * Maps model enums (elements, collections, additions, obstacles) to the string keys the soft-guide
 * system uses for elementDic, completion records and guide config lookups. Several different
 * values map to one key so related pieces share a single guide; for example, Key gives "Door", and
 * both ElementType.MiceBox and CollectionType.Mice give "Mouse". Any value not handled falls back
 * to its enum name.
 */
using UnityEngine;

public class ElementSoftGuideUtil
{
    /// <summary>
    /// The exit key is also what MusicNote elements map to, which is how the exit branch of
    /// placement finds its rows.
    /// </summary>
    public const string ExitObstacleType = "Chandelier";
    public const string TeleporterObstacleType = "Teleporter";
    public const string FanObstacleType = "Fan";
    public const string WallObstacleType = "Wall";
    public const string ConveyorObstacleType = "Conveyor";
    public const string CurtainObstacleType = "Curtain";
    public const string PlankObstaclType = "Plank";
    public const string DyeRugObstacleType = "ColorChangeSpace";

    /// <summary>
    /// 根据元素ElementType转换为全局通用的字符串只包含类型
    /// </summary>
    /// <returns>The element status string.</returns>
    /// <param name="type">Type.</param>
    public static string GetElementObstacleTypeStr(ElementType type, ElementColor color = ElementColor.None)
    {
        // The color parameter only matters for Jelly; every other case ignores it.
        switch (type)
        {
            //ELEMENT_TYPE_OBSTACLE: DOOR_ELEMENT_OBSTACLE_SET
            //ELEMENT_TYPE_COLLECTION: RED_BUG_HEAD
            case ElementType.Key:
                return ElementType.Door.ToString();
            //ELEMENT_TYPE_OBSTACLE: RED_CARPET_ROLLS_ELEMENT_OBSTACLE_SET
            //ELEMENT_TYPE_COLLECTION: RED_BUG_HEAD
            case ElementType.RedCarpetRolls:
                return "Carpet";
            case ElementType.MusicNote:
                // Maps to the same key as exits, so scanning a MusicNote element records positions
                // under the exit type.
                return ElementSoftGuideUtil.ExitObstacleType;
            //ELEMENT_TRAIN_SET
            //COL_RED_TICKET
            case ElementType.TrainTicket:
            case ElementType.TrainCarriage:
                return "Train";

            case ElementType.TrainStation:
                // An empty result makes the manager skip TrainStation elements.
                return string.Empty;
            //case ElementType.MiceBox:XS2-10-1
            case ElementType.MiceBox:
                return "Mouse";
            //case ElementType.Lock:XS2-13-1
            case ElementType.Lock:
                return "Chain";
            //case ElementType.CottonCandy:XS3-6-1
            case ElementType.CottonCandy:
                return "Soap";

            //case ElementType.Waffle:XS3-14-1
            case ElementType.Waffle:
                return "Book";
            //case ElementType.CupCake:XS4-7-1
            case ElementType.CupCake:
                return "Cup";

            //case ElementType.AddStep:XS5-9-1
            case ElementType.AddStep:
                return "ExtraMoves";

            //case ElementType.AntiqueBox:XS5-10-1
            case ElementType.AntiqueBox:
                return "Bear";

            //case ElementType.ColorCopier:XS6-8-1
            case ElementType.ColorCopier:
                return "Mirror";

            //case ElementType.PopcornBucket:XS6-9-1
            case ElementType.PopcornBucket:
                return "PurpleBox";

            //case ElementType.Climber:XS6-13-1
            case ElementType.Climber:
                return "Ballon";

            //case ElementType.EndlessWell:XS7-9-1
            case ElementType.EndlessWell:
                return "Harp";

            //case ElementType.Alternater:XS7-10-1
            case ElementType.Alternater:
                return "Safe";

            //case ElementType.FireWork:XS7-13-1
            case ElementType.FireWork:
                return "Candelabra";

            //case ElementType.Jelly:XS8-13-1
            case ElementType.Jelly:
                // Only magic-mirror Jelly gets its own key. Other Jelly colours break out of the
                // switch and return "Jelly" from the fallback below.
                if (color == ElementColor.MagicMirror)
                {
                    return "Firework";
                }
                break;

            //case ElementType.CuckooClock:XS8-13-1
            case ElementType.CuckooClock:
                return "Coco";

            //case ElementType.Lawnmower:XS9-12-1
            case ElementType.Lawnmower:
                return "Cleaner";

            //case ElementType.MarkedJelly:XS9-13-1
            case ElementType.MarkedJelly:
                return "Sign";
        }

        // Reached by any type with no case and by Jelly in other colours, so the key equals the
        // enum name.
        return type.ToString();
    }

    public static string GetCollectionObstacleTypeStr(CollectionType type)
    {
        switch (type)
        {
            //case CollectionType.Mice:MIM_COL_MICE
            case CollectionType.Mice:
                return "Mouse";
            //case CollectionType.Antique:TEDDY_COL_PHOTO
            case CollectionType.Antique:
                return "Bear";
            //case CollectionType.ToyUnicorn:RLc_COL_POSTCARD
            case CollectionType.ToyUnicorn:
                // The same key is also returned for AdditionType.IceLayer, so both share one
                // guide.
                return "Envelop";
            default:
                return type.ToString();
        }
    }

    public static string GetAddtionObstacleTypeStr(AdditionType type)
    {
        switch (type)
        {
            //case AdditionType.RedCarpet:RED_CARPET_ADDITION_OBSTACLE_SET
            case AdditionType.RedCarpet:
                return "Carpet";
            case AdditionType.Cloud:
                // Cloud maps to an empty key.
                return string.Empty;
            //case AdditionType.Tiles:TILES_ADDITION_OBSTACLE_SET
            case AdditionType.Tiles:
                return "Tile";
            //case AdditionType.IceLayer:RLc_COL_POSTCARD
            case AdditionType.IceLayer:
                return "Envelop";
            default:
                return type.ToString();
        }
    }

    public static string GetObstacleObstacleTypeStr(ObstacleType type)
    {
        switch (type)
        {
            //CHAIN_ELEMENT_OBSTACLE_SET
            case ObstacleType.Chain:
                return "Chain";
            //CONTAINER_2X2|CONTAINER_3X3|CONTAINER_6X4
            case ObstacleType.Container:
                // All container sizes share one key.
                return "Container";
            //PRETZEL_5X2|PRETZEL_4X4
            case ObstacleType.Pretzel:
                return "Rope";
            default:
                return type.ToString();
        }
    }

}
