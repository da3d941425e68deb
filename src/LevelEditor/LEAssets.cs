using System.Collections.Generic;
using UnityEngine;

namespace LevelEditor
{
    /// <summary>
    /// The level editor's pictures, by name, from Resources/LevelEditor/; each is loaded once and
    /// kept. A missing picture is the "Image_Error" one, or null when errorIfMissing is false.
    /// </summary>
    public class LEAssets
    {
        private const string RESOURCES_FOLDER = "LevelEditor/";

        private const string ERROR_SPRITE = "Image_Error";

        private static LEAssets _current;

        private Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

        public static LEAssets current
        {
            get
            {
                if (_current == null)
                {
                    _current = new LEAssets();
                }
                return _current;
            }
        }

        public Sprite GetSprite(string name, bool errorIfMissing = true)
        {
            Sprite sprite = null;
            if (!_sprites.TryGetValue(name, out sprite))
            {
                sprite = Resources.Load<Sprite>(RESOURCES_FOLDER + name);
                // Only found pictures are kept, so one added later is still found.
                if (sprite != null)
                {
                    _sprites.Add(name, sprite);
                }
            }
            if (sprite == null && errorIfMissing && name != ERROR_SPRITE)
            {
                sprite = GetSprite(ERROR_SPRITE, false);
            }
            return sprite;
        }

        /// <summary>
        /// Named as the element property names its pictures: type, subtype when not 0, colour and
        /// HP, e.g. "Normal_Red_1".
        /// </summary>
        public Sprite GetElementSprite(ElementType type, string subtype, ElementColor color = ElementColor.None, int hp = 1, bool errorIfMissing = true)
        {
            string name = type.ToString();
            if (!string.IsNullOrEmpty(subtype) && subtype != "0")
            {
                name += "_" + subtype;
            }
            name += "_" + color.ToString() + "_" + hp;
            return GetSprite(name, errorIfMissing);
        }

        /// <summary>A level target's picture: subtype is the element, obstacle, addition or collection type of the target.</summary>
        public Sprite GetTargetSprite(ItemType type, int subtype, ElementColor color, bool errorIfMissing = true)
        {
            switch (type)
            {
                case ItemType.Element:
                    return GetElementSprite((ElementType)subtype, "0", color, 1, errorIfMissing);
                case ItemType.Obstacle:
                    return GetSprite(((ObstacleType)subtype).ToString() + "_1", errorIfMissing);
                case ItemType.Addition:
                    return GetSprite(((AdditionType)subtype).ToString(), errorIfMissing);
                case ItemType.Collection:
                    return GetSprite(((CollectionType)subtype).ToString(), errorIfMissing);
                case ItemType.Jam:
                    return GetSprite("LEJam", errorIfMissing);
                case ItemType.Plank:
                    return GetSprite("LEPlank", errorIfMissing);
            }
            return errorIfMissing ? GetSprite(ERROR_SPRITE, false) : null;
        }
    }
}
