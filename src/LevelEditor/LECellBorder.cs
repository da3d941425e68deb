/*
 * Holds the editor-side data and view for one cell border: its orientation, a steady flag and hit
 * points. It reads these from a JSON-like dict, writes them back to one, and shows them as a
 * rotated sprite. Deserialize and CopyFrom only set fields until Start has run, and after that
 * they also redraw. SetSprite draws with a UI Image or a SpriteRenderer, depending on the parent's
 * type, and removes the other kind.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    public class LECellBorder : MonoBehaviour
    {
        public string itemName
        {
            get
            {
                return "CellBorder";
            }
        }

        public bool IsUI
        {
            get
            {
                Transform parent = transform.parent;
                // A RectTransform parent means the border sits under a UI canvas, so SetSprite
                // draws it with an Image instead of a SpriteRenderer.
                return parent != null && parent is RectTransform;
            }
        }

        [SerializeField]
        private int _hp;
        [SerializeField]
        private bool _isVertical = true;
        [SerializeField]
        private bool _isSteady = true;

        /// <summary>
        /// Set by Start; before then, data changes are only stored, and Start draws whatever was
        /// last set.
        /// </summary>
        private bool _isStarted;

        public bool isVertical
        {
            get
            {
                return _isVertical;
            }
        }

        private void Start()
        {
            UpdateView();
            _isStarted = true;
        }

        /// <summary>
        /// other must not be null; hp is compared even for steady borders, although Serialize
        /// writes hp only for non-steady ones.
        /// </summary>
        public bool Equals(LECellBorder other)
        {
            return
                other._isVertical == _isVertical &&
                other._isSteady == _isSteady &&
                other._hp == _hp;
        }

        public void CopyFrom(LECellBorder other)
        {
            _isVertical = other._isVertical;
            _isSteady = other._isSteady;
            _hp = other._hp;
            if(_isStarted)
            {
                UpdateView();
            }
        }

        public List<RectTransform> GetItemView()
        {
            return new List<RectTransform>(0);
        }

        public void Deserialize(QuabeRex.Utils.MTJSONObject data, bool isVertical)
        {
            // Orientation comes from the caller rather than from data, and Serialize does not
            // write it.
            _isVertical = isVertical;
            _isSteady = data.GetBool("isSteady", true);
            _hp = data.GetInt("hp", 0);
            if(_isStarted)
            {
                UpdateView();
            }
        }

        public QuabeRex.Utils.MTJSONObject Serialize(QuabeRex.Utils.MTJSONObject data = null)
        {
            if(data == null)
            {
                data = QuabeRex.Utils.MTJSONObject.CreateDict();
            }
            data.Set("isSteady", _isSteady, true);
            // A steady border removes any hp key that a reused dict already holds.
            if(! _isSteady)
            {
                data.Set("hp", _hp, true);
            }
            else
            {
                data.Remove("hp");
            }
            return data;
        }

        private void UpdateView()
        {
            // With hp 2 this requests "LECellBorder_2"; a null result is replaced by the error
            // sprite in SetSprite.
            SetSprite(LEAssets.current.GetSprite("LE" + itemName + "_" + _hp, false));
            // Vertical borders stay at 0 degrees, and horizontal ones are turned 90 degrees about
            // Z.
            transform.localEulerAngles = new Vector3(0, 0, isVertical ? 0 : 90);
        }

        private void SetSprite(Sprite sprite)
        {
            if(sprite == null)
            {
                sprite = LEAssets.current.GetSprite("Image_Error", false);
            }
            var familiar = gameObject.GetComponent<Image>();
            var sprashka = gameObject.GetComponent<SpriteRenderer>();
            if (IsUI)
            {
                if(sprashka != null)
                {
                    Destroy(sprashka);
                }
                if(familiar == null)
                {
                    familiar = gameObject.AddComponent<Image>();
                }
                familiar.sprite = sprite;
            }
            else
            {
                if(familiar != null)
                {
                    Destroy(familiar);
                    // The CanvasRenderer that came with the Image is removed as well, so only the
                    // SpriteRenderer path remains.
                    Destroy(gameObject.GetComponent<CanvasRenderer>());
                }
                if(sprashka == null)
                {
                    sprashka = gameObject.AddComponent<SpriteRenderer>();
                }
                sprashka.sprite = sprite;
            }
        }
    }
}
