using UnityEngine;
using UnityEngine.UI;

namespace QuabeRex.Utils
{
    /// <summary>Helpers on game objects.</summary>
    public static class GameObjectUtil
    {
        /// <summary>Sets the alpha of every sprite and UI graphic on the object and its children.</summary>
        public static void SetAlpha(this GameObject gameObject, float alpha)
        {
            foreach (SpriteRenderer sprite in gameObject.GetComponentsInChildren<SpriteRenderer>(true))
            {
                Color color = sprite.color;
                color.a = alpha;
                sprite.color = color;
            }
            foreach (Graphic graphic in gameObject.GetComponentsInChildren<Graphic>(true))
            {
                Color color = graphic.color;
                color.a = alpha;
                graphic.color = color;
            }
        }
    }
}
