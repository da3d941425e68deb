using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using QuabeRex.Utils;

namespace LevelEditor
{
    /// <summary>
    /// One kind of content of a level editor cell (element, obstacle, direction …). A cell holds at
    /// most one property of each type; each property reads and writes its own keys of the cell data
    /// and draws itself with a sprite.
    /// </summary>
    public abstract class LECellProperty : MonoBehaviour
    {
        /// <summary>Indexed by the properties' saved direction indices: Up, Down, Left, Right.</summary>
        protected static readonly Direction[] fourDirections = new Direction[] { Direction.Up, Direction.Down, Direction.Left, Direction.Right };

        /// <summary>Dropdown options indexed by ElementColor value, from None to the last plain colour.</summary>
        public static readonly string[] _elementColorSgtring = GetEnumNames(typeof(ElementColor), (int)ElementColor.None, (int)ElementColor.Pink);

        /// <summary>The plain colours only: index = colour - 1.</summary>
        public static readonly string[] _elementColorsStringNoNone = GetEnumNames(typeof(ElementColor), (int)ElementColor.Red, (int)ElementColor.Pink);

        /// <summary>Indexed by OccurrenceType value.</summary>
        public static readonly string[] _toyOccurrenceSgtring = Enum.GetNames(typeof(OccurrenceType));

        /// <summary>Indexed by an alternater's subtype (0 and 1, its two layers).</summary>
        public static readonly string[] _alternaterStatusString = new string[] { "Layer1", "Layer2" };

        /// <summary>Set after the first UpdateView in Start; before it, setters leave the drawing to Start.</summary>
        protected bool _isStarted;

        public LECellView cellView
        {
            get
            {
                Transform parent = transform.parent;
                return parent != null ? parent.GetComponent<LECellView>() : null;
            }
        }

        public bool isUI
        {
            get
            {
                LECellView owner = cellView;
                return owner != null && owner.isUI;
            }
        }

        public abstract string PropertyName();

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
            UpdateView();
            _isStarted = true;
        }

        public virtual bool Equals(LECellProperty other)
        {
            return other != null && other.GetType() == GetType();
        }

        /// <summary>Subclasses copy their fields first, then call this to redraw.</summary>
        public virtual bool CopyFrom(LECellProperty other)
        {
            if (_isStarted)
            {
                UpdateView();
            }
            return true;
        }

        public virtual bool CanDeserialize(MTJSONObject cellData)
        {
            return false;
        }

        /// <summary>Subclasses read their keys first, then call this to redraw.</summary>
        public virtual bool Deserialize(MTJSONObject cellData)
        {
            if (_isStarted)
            {
                UpdateView();
            }
            return true;
        }

        public virtual bool Serialize(MTJSONObject cellData)
        {
            return true;
        }

        public virtual void RemoveSelfFromCellData(MTJSONObject cellData)
        {
        }

        /// <summary>Redrawn here because the cell decides whether the property draws as UI or in the scene.</summary>
        public virtual void OnAddToCell()
        {
            if (_isStarted)
            {
                UpdateView();
            }
        }

        public virtual void OnRemoveFromCell()
        {
        }

        public virtual void OnCellDirectionChanged(Direction direction)
        {
        }

        /// <summary>Returns whether the property's direction changed; properties without one keep it.</summary>
        public virtual bool UpdateDirection(Direction direction, bool isOut, bool reset = false)
        {
            return false;
        }

        /// <summary>False when the property needs another one on its cell that is missing.</summary>
        public virtual bool CheckDependencies()
        {
            return true;
        }

        /// <summary>Adds or fixes what CheckDependencies found missing.</summary>
        public virtual void ValidateDependencies()
        {
        }

        public virtual List<RectTransform> GetPropertyInfoView(bool includeTitle)
        {
            var ret = new List<RectTransform>();
            if (includeTitle && PropertyViewManager.Current != null)
            {
                var titleView = PropertyViewManager.Current.CreatePropertyTitleView(PropertyName(), GetSprite());
                ret.Add(titleView.transform as RectTransform);
            }
            return ret;
        }

        protected virtual void UpdateView()
        {
        }

        /// <summary>Redraws after delay seconds (0: the next frame), when what the picture depends on has settled.</summary>
        public void DelayUpdateView(float delay)
        {
            StartCoroutine(UpdateViewAfter(delay));
        }

        private IEnumerator UpdateViewAfter(float delay)
        {
            yield return new WaitForSeconds(delay);
            UpdateView();
        }

        /// <summary>
        /// Draws with an Image under a UI cell and with a SpriteRenderer in the scene, removing the
        /// other one.
        /// </summary>
        protected void SetSprite(Sprite sprite)
        {
            var image = gameObject.GetComponent<Image>();
            var spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            if (isUI)
            {
                if (spriteRenderer != null)
                {
                    Destroy(spriteRenderer);
                }
                if (image == null)
                {
                    image = gameObject.AddComponent<Image>();
                }
                image.sprite = sprite;
                image.enabled = sprite != null;
            }
            else
            {
                if (image != null)
                {
                    Destroy(image);
                }
                if (spriteRenderer == null)
                {
                    spriteRenderer = gameObject.AddComponent<SpriteRenderer>();
                }
                spriteRenderer.sprite = sprite;
            }
        }

        /// <summary>Shows an id as a small label child of parent, made once and reused by name.</summary>
        protected void AddIDFlag(int id, Transform parent, Vector3 localPosition, string flagName = "IDFlag")
        {
            Transform flag = parent.Find(flagName);
            if (flag == null)
            {
                var flagObj = new GameObject(flagName);
                flagObj.AddComponent<TextMesh>();
                flag = flagObj.transform;
                flag.SetParent(parent, false);
            }
            flag.localPosition = localPosition;
            flag.GetComponent<TextMesh>().text = id.ToString();
        }

        protected void RemoveIDFlag(Transform parent, string flagName = "IDFlag")
        {
            Transform flag = parent.Find(flagName);
            if (flag != null)
            {
                Destroy(flag.gameObject);
            }
        }

        private Sprite GetSprite()
        {
            var image = gameObject.GetComponent<Image>();
            if (image != null)
            {
                return image.sprite;
            }
            var spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            return spriteRenderer != null ? spriteRenderer.sprite : null;
        }

        /// <summary>
        /// Two properties of different types exclude each other when they write the same key of the
        /// cell data: saved together, one would overwrite the other.
        /// </summary>
        public static bool isExclusive(LECellProperty a, LECellProperty b)
        {
            if (a == null || b == null || a == b)
            {
                return false;
            }
            if (a.GetType() == b.GetType())
            {
                return true;
            }
            MTJSONObject aData = MTJSONObject.CreateDict();
            MTJSONObject bData = MTJSONObject.CreateDict();
            a.Serialize(aData);
            b.Serialize(bData);
            foreach (var kv in aData.dict)
            {
                if (bData[kv.Key] != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Elements that fire by themselves (as ElementModel marks them) and may start at 0 HP.</summary>
        protected static bool isTrigger(ElementType type)
        {
            return type == ElementType.JamJar || type == ElementType.PopcornBucket || type == ElementType.BubbleNozzle;
        }

        /// <summary>The index of direction in fourDirections, or defaultIndex when it is not one of them.</summary>
        protected static int GetFourDirectionIndex(Direction direction, int defaultIndex = -1)
        {
            int index = Array.IndexOf<Direction>(fourDirections, direction);
            return index != -1 ? index : defaultIndex;
        }

        protected static string[] GetFourDirectionNames()
        {
            string[] names = new string[fourDirections.Length];
            for (int i = 0; i < fourDirections.Length; ++i)
            {
                names[i] = fourDirections[i].ToString();
            }
            return names;
        }

        private static string[] GetEnumNames(Type enumType, int first, int last)
        {
            string[] names = new string[last - first + 1];
            for (int i = first; i <= last; ++i)
            {
                names[i - first] = Enum.GetName(enumType, i);
            }
            return names;
        }
    }
}
