using UnityEngine;

namespace QuabeRex.Utils
{
    /// <summary>Direction codes, Direction values and unit grid vectors (x a column step, y a row step).</summary>
    public static class DirectionUtil
    {
        public static readonly Vector2 v2LeftUp = new Vector2(-1, 1);
        public static readonly Vector2 v2LeftDown = new Vector2(-1, -1);
        public static readonly Vector2 v2RightUp = new Vector2(1, 1);
        public static readonly Vector2 v2RightDown = new Vector2(1, -1);

        public static Vector2 dirToV2(this Direction dir)
        {
            switch (dir)
            {
                case Direction.Up: return Vector2.up;
                case Direction.Down: return Vector2.down;
                case Direction.Left: return Vector2.left;
                case Direction.Right: return Vector2.right;
                case Direction.LeftUp: return v2LeftUp;
                case Direction.LeftDown: return v2LeftDown;
                case Direction.RightUp: return v2RightUp;
                case Direction.RightDown: return v2RightDown;
                default: return Vector2.zero;
            }
        }

        /// <summary>A code that names no direction gives None.</summary>
        public static Direction intToDir(int value)
        {
            return value >= (int)Direction.Up && value <= (int)Direction.RightDown ? (Direction)value : Direction.None;
        }

        /// <summary>The direction the vector points in (its signs); the zero vector gives None.</summary>
        public static Direction v2ToDir(this Vector2 v)
        {
            return intToDir(v2ToInt(v));
        }

        public static Vector2 intToV2(int value)
        {
            return dirToV2(intToDir(value));
        }

        /// <summary>The code of the direction the vector points in (its signs); the zero vector gives None.</summary>
        public static int v2ToInt(Vector2 v)
        {
            int x = v.x > 0 ? 1 : (v.x < 0 ? -1 : 0);
            int y = v.y > 0 ? 1 : (v.y < 0 ? -1 : 0);
            for (Direction dir = Direction.Up; dir <= Direction.RightDown; dir++)
            {
                Vector2 unit = dirToV2(dir);
                if ((int)unit.x == x && (int)unit.y == y)
                {
                    return (int)dir;
                }
            }
            return (int)Direction.None;
        }
    }
}
