/*
 * Keeps one editor grid cell's set of property components, at most one per concrete type, and the
 * optional tile sprite beneath them. Properties come in through Awake (children already present),
 * Deserialize (from cell JSON), AddProperty/AddProperties, DrawFrom and CopyFrom. They leave
 * through RemoveProperty, which notifies the property and, when present, the grid before
 * destroying it. After adding, OrderProperties sorts sibling order and z position by the type
 * order held in LECellViewManager.Current, which must exist for Deserialize, Serialize and tile
 * creation. A cell carrying an LECellBorder child is handled apart: equality, info views and
 * copying then go through the border instead of the dictionary.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor
{
    using QuabeRex.Utils;

	public class LECellView : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Z offset per substep, added on top of a type's z order. OrderProperties uses row*12+col
        /// substeps, so row 2, col 3 adds 27 * 0.0001 = 0.0027.
        /// </summary>
        private const float PROPERTY_Z_ORDER_SUBSTEP = 0.0001f;

        #endregion // Constants

        #region Variables

        /// <summary>
        /// Set in OnDestroy and never cleared, so callers can tell that a cell is going away.
        /// </summary>
        private bool _isBeingDestroyed = false;

        /// <summary>
        /// Grid position and saved data. When set before Start, Start builds the tile and loads
        /// model.data, and OrderProperties offsets z by its row and col.
        /// </summary>
        private LECellModel _model;

        /// <summary>
        /// Created lazily by AddTile; SetTileVisible only shows or hides it.
        /// </summary>
        private GameObject _tile;

        private Direction _direction = Direction.Down;

        /// <summary>
        /// Keyed by each property's concrete runtime type, so a cell holds at most one of each
        /// type; AddProperty merges a second one into the existing instance.
        /// </summary>
        private Dictionary<Type, LECellProperty> _properties = new Dictionary<Type, LECellProperty>();

        #endregion // Variables

        #region Properties

        public bool isBeingDestroyed
        {
            get { return _isBeingDestroyed; }
        }

        public LECellModel model
        {
            get { return _model; }
            set { _model = value; }
        }

        // the direction user assigned
        public Direction direction
        {
            get { return _direction; }
            // Only an actual change is pushed to every property through OnCellDirectionChanged;
            // assigning the same value does nothing.
            set
            {
                if (_direction != value)
                {
                    _direction = value;
                    var enumerator = _properties.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        var kv = enumerator.Current;
                        var property = kv.Value;
                        property.OnCellDirectionChanged(_direction);
                    }
                }
            }
        }

        // the direction of LEDirection property
        public Direction assignedDirection
        {
            // Reads the LEDirection property's own value, which can differ from the direction
            // field; returns Direction.None when the cell has no such property.
            get
            {
                var dirProperty = this.GetProperty<LEDirection>();
                if (dirProperty != null)
                {
                    return dirProperty.direction;
                }
                return Direction.None;
            }
        }

        public bool isUI
        {
            // A cell parented under a RectTransform counts as UI: its properties stay active
            // whatever the visibility settings, and OrderProperties leaves their z at 0.
            get
            {
                var parent = transform.parent;
                return parent != null && parent is RectTransform;
            }
        }

        public bool isDisable
        {
            get
            {
                // True only when LEDisable is the single property; a disabled cell with any other
                // property reports false.
                return _properties.Count == 1 && _properties.ContainsKey(typeof(LEDisable));
            }
        }

        public bool isVisible
        {
            get
            {
                // Hidden when the cell holds LEDisable or LEShaft, whatever else it has.
                bool isDisable = _properties.ContainsKey(typeof(LEDisable));
                bool isShaft = _properties.ContainsKey(typeof(LEShaft));
                return !isDisable && !isShaft;
            }
        }

        #endregion // Properties

        #region MonoBehaviour Event Handling

        void Awake()
        {
            // Adopts property components already under the cell's hierarchy (active ones, by the
            // default arguments) and orders them once.
            var properties = gameObject.GetComponentsInChildren<LECellProperty>();
            AddProperties(properties);
        }

        void OnDestroy()
        {
            _isBeingDestroyed = true;
        }

        void Start()
        {
            // With a model, the tile and stored data are applied. Without one, only the properties
            // adopted in Awake need ordering, since Deserialize orders only when it adds
            // something.
            if (_model != null)
            {
                AddTile();
                Deserialize(_model.data);
            }
            else
            {
                OrderProperties();
            }
        }

        #endregion // MonoBehaviour Event Handling

        #region Public Methods

        /// <summary>
        /// Border cells compare by border alone: they are equal only when both sides have one and
        /// the borders are equal. Otherwise the counts must match and each type must exist on the
        /// other cell with an equal property; matching counts plus the one-per-type key make this a
        /// two-way check.
        /// </summary>
        public bool Equals(LECellView other)
        {
            var otherBorderProperty = other.GetComponentInChildren<LECellBorder>();
            var border = this.GetComponentInChildren<LECellBorder>();
            if (otherBorderProperty != null || border != null)
            {
                return otherBorderProperty != null && border != null && otherBorderProperty.Equals(border);
            }
            if (other._properties.Count == this._properties.Count)
            {
                var enumerator = _properties.GetEnumerator();
                while (enumerator.MoveNext())
                {
                    var kv = enumerator.Current;
                    Type propertyType = kv.Key;
                    var property = kv.Value;
                    var otherProperty = other.GetProperty(propertyType);
                    if (otherProperty == null || !otherProperty.Equals(property))
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        // the tile is only a visual indicator. e.g. we need visual indicator that a glass cell has been disabled
        public void SetTileVisible(bool visible)
        {
            if (_tile != null)
            {
                _tile.SetActive(visible);
            }
        }

        /// <summary>
        /// A border cell returns the border's item views instead. Otherwise views are gathered from
        /// the filtered property list in dictionary order, each property called with false.
        /// </summary>
        public List<RectTransform> GetPropertyInfoView(bool includeHidden = false, bool includeLocked = true)
        {
            var border = this.GetComponentInChildren<LECellBorder>();
            if (border != null)
            {
                return border.GetItemView();
            }

            var ret = new List<RectTransform>();
            var properties = GetProperties(includeHidden, includeLocked);
            for (int i = 0, imax = properties.Length; i < imax; ++i)
            {
                var prop = properties[i];
                ret.AddRange(prop.GetPropertyInfoView(false));
            }
            return ret;
        }

        /// <summary>
        /// Walks every prefab type from the manager. An existing property re-reads cellData and is
        /// removed if it reports failure. A missing type is cloned from its prefab only when the
        /// prefab says it can read the data. New properties are added unordered and the cell is
        /// ordered once at the end; existing properties that succeed keep their position.
        /// </summary>
        public void Deserialize(MTJSONObject cellData)
        {
            bool needReorder = false;
            var types = LECellViewManager.Current.GetAllPropertyPrefabs();
            for (int i = 0, imax = types.Length; i < imax; i++)
            {
                // The prefab's runtime type is the same key used in _properties.
                Type prefabType = types[i].GetType();
                LECellProperty property;
                if (_properties.TryGetValue(prefabType, out property))
                {
                    bool deserialized = property.Deserialize(cellData);
                    if (!deserialized)
                    {
                        RemoveProperty(prefabType);
                    }
                }
                else
                {
                    bool canDeserialize = types[i].CanDeserialize(cellData);
                    if (canDeserialize)
                    {
                        property = GameObject.Instantiate(types[i]);
                        property.name = property.PropertyName();
                        property.Deserialize(cellData);
                        AddProperty(property, false);
                        needReorder = true;
                    }
                }
            }
            if (needReorder)
            {
                OrderProperties();
            }
        }

        // Serialize the cell data
        //
        // NOTE: properties may be missing (i.e. not serialized), if the properties are not being assigned by the cells.
        public MTJSONObject Serialize(MTJSONObject cellData = null, bool includeRowCol = false)
        {
            // When existing data is reused, keys of every prefab type this cell lacks are stripped
            // first so stale entries do not survive; a fresh dict has nothing to strip. Each held
            // property then writes its own keys.
            if (cellData == null)
            {
                cellData = MTJSONObject.CreateDict();
            }
            else
            {
                var allProperties = LECellViewManager.Current.GetAllPropertyPrefabs();
                for (int i = 0, imax = allProperties.Length; i < imax; ++i)
                {
                    Type propertyType = allProperties[i].GetType();
                    if (!_properties.ContainsKey(propertyType))
                    {
                        allProperties[i].RemoveSelfFromCellData(cellData);
                    }
                }
            }
            var enumerator = _properties.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var kv = enumerator.Current;
                var property = kv.Value;
                property.Serialize(cellData);
            }
            // row and col are written only on request, as -1 when there is no model. Otherwise
            // they are removed, so reused data carries no position.
            if (includeRowCol)
            {
                int row = -1;
                int col = -1;
                if (_model != null)
                {
                    row = _model.row;
                    col = _model.col;
                }
                cellData.Set("row", row, true);
                cellData.Set("col", col, true);
            }
            else
            {
                cellData.Remove("row");
                cellData.Remove("col");
            }
            return cellData;
        }

        /// <summary>
        /// True as soon as one property's type is visible per OperationManager; false for an empty
        /// cell.
        /// </summary>
        public bool HasVisibleProperty()
        {
            var enumerator = _properties.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var kv = enumerator.Current;
                var property = kv.Value;
                if (OperationManager.Current.IsPropertyVisible(property.GetType())) return true;
            }
            return false;
        }

        /// <summary>
        /// Same walk as HasVisibleProperty, but checking whether each type is editable.
        /// </summary>
        public bool HasEditableProperty()
        {
            var enumerator = _properties.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var kv = enumerator.Current;
                var property = kv.Value;
                if (OperationManager.Current.IsPropertyEditable(property.GetType())) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns a new array snapshot in dictionary order, so callers may add or remove
        /// properties while walking it. Hidden types are dropped unless includeHidden is true;
        /// locked types are dropped only when includeLocked is false.
        /// </summary>
        public LECellProperty[] GetProperties(bool includeHidden = false, bool includeLocked = true)
        {
            var retList = new List<LECellProperty>(_properties.Count);
            var enumerator = _properties.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var kv = enumerator.Current;
                var property = kv.Value;
                if (!includeHidden && !OperationManager.Current.IsPropertyVisible(property.GetType()))
                {
                    continue;
                }
                if (!includeLocked && OperationManager.Current.IsPropertyLocked(property.GetType()))
                {
                    continue;
                }
                retList.Add(property);
            }
            return retList.ToArray();
        }

        /// <summary>
        /// Exact type lookup: a base or derived type of the stored key does not match, and absence
        /// gives null.
        /// </summary>
        public LECellProperty GetProperty(Type type)
        {
            if (HasProperty(type)) return _properties[type];
            return null;
        }

        public T GetProperty<T>() where T : LECellProperty
        {
            Type type = typeof(T);
            if (HasProperty(type)) return _properties[type] as T;
            return null;
        }

        public bool HasProperty(Type type)
        {
            return _properties.ContainsKey(type);
        }

        public bool HasProperty<T>() where T : LECellProperty
        {
            return _properties.ContainsKey(typeof(T));
        }

        /// <summary>
        /// True only when this exact instance is stored, not merely one of the same type.
        /// </summary>
        public bool HasProperty(LECellProperty property)
        {
            LECellProperty p;
            if (_properties.TryGetValue(property.GetType(), out p))
            {
                return p == property;
            }
            return false;
        }

        /// <summary>
        /// A property of a type already held is merged into the stored one with CopyFrom, and the
        /// incoming one is destroyed only when its cellView is this cell; passing the stored
        /// instance itself does nothing. A new type first evicts every held property that
        /// LECellProperty.isExclusive marks as clashing with it.
        /// </summary>
        public void AddProperty(LECellProperty property, bool order = true)
        {
            if (property == null)
            {
                return;
            }

            Type type = property.GetType();
            var propCellView = property.cellView;

            LECellProperty p;
            if (_properties.TryGetValue(type, out p))
            {
                // we should copy the properties at this point. Otherwise the flow will proceed to replace _properties[type] with a new LECellProperty object below
                if (p != property)
                {
                    p.CopyFrom(property);
                    if (propCellView == this)
                    {
                        GameObject.Destroy(property.gameObject);
                    }
                }
                return;
            }

            // remove the properties that has the same layer
            var props = GetProperties(true, true);
            // Iterates a snapshot backwards and removes by type, so removals do not disturb the
            // loop.
            for (int i = props.Length - 1; i >= 0; --i)
            {
                if (LECellProperty.isExclusive(property, props[i]))
                {
                    RemoveProperty(props[i].GetType());
                }
            }

            // will be here upon deserialization
            if (propCellView != null && propCellView != this)
            {
                property = GameObject.Instantiate(property);
                property.name = property.PropertyName();
            }

            _properties.Add(type, property);

            // The property must sit on a RectTransform. It is reparented without keeping its world
            // position and stretched to fill the cell.
            RectTransform rt = property.transform as RectTransform;
            rt.SetParent(transform, false);
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.one;
            rt.sizeDelta = Vector2.zero;
            rt.localPosition = Vector3.zero;
            // UI cells always show the property; grid cells follow the visibility setting for its
            // type.
            property.gameObject.SetActive(isUI ? true : OperationManager.Current.IsPropertyVisible(type));

            property.OnAddToCell();

            // The grid is told only when a controller and grid exist, so cells can be built
            // without a running editor.
            if (LevelEditorController.current != null)
            {
                var grid = LevelEditorController.current.grid;
                if (grid != null)
                {
                    grid.OnPropertyAddToCell(property, this);
                }
            }

            // Callers adding several properties pass false and order once afterwards.
            if (order)
            {
                OrderProperties();
            }
        }

        /// <summary>
        /// Adds each property without ordering, then orders once; an empty array still triggers
        /// ordering.
        /// </summary>
        public void AddProperties(LECellProperty[] properties)
        {
            for (int i = 0, imax = properties.Length; i < imax; ++i)
            {
                LECellProperty p = properties[i];
                AddProperty(p, false);
            }
            OrderProperties();
        }

        public void AddProperties(LECellView cellView, bool includeHidden = false, bool includeLocked = true)
        {
            var properties = cellView.GetProperties(includeHidden, includeLocked);
            AddProperties(properties);
        }

        /// <summary>
        /// Does nothing for a type the cell lacks. The property and grid are notified while the
        /// property is still in the dictionary; then it is removed and its GameObject destroyed,
        /// which Unity carries out later in the frame.
        /// </summary>
        public void RemoveProperty(Type type)
        {
            LECellProperty property;
            if (_properties.TryGetValue(type, out property))
            {
                property.OnRemoveFromCell();

                if (LevelEditorController.current != null)
                {
                    var grid = LevelEditorController.current.grid;
                    if (grid != null)
                    {
                        grid.OnPropertyRemoveFromCell(property, this);
                    }
                }

                _properties.Remove(type);
                GameObject.Destroy(property.gameObject);
            }
        }

        /// <summary>
        /// With includeDisable false, LEDisable is kept; the hidden and locked filters work as in
        /// GetProperties.
        /// </summary>
        public void RemoveAllProperties(bool includeHidden = false, bool includeLocked = true, bool includeDisable = true)
        {
            var properties = GetProperties(includeHidden, includeLocked);
            for (int i = 0, imax = properties.Length; i < imax; ++i)
            {
                // disable cell will have no color, no type, some special properties will need it to be a normal cell...
                if (!includeDisable && properties[i] is LEDisable)
                {
                    continue;
                }
                RemoveProperty(properties[i].GetType());
            }
        }

        /// <summary>
        /// Copies the visible, unlocked properties of cellView onto this cell and turns them all to
        /// dir. For a source with LEGenerator, the cell one step back against dir (row - v2.y, col
        /// - v2.x) is checked first. If it is visible, the LEDirection property instead takes the
        /// first direction whose checked neighbour is not visible, tried in branch order, and keeps
        /// dir if all four are visible. That path needs _model and the controller's grid.
        /// </summary>
        public void DrawFrom(LECellView cellView, Direction dir)
        {
            Direction cellDir = dir;
            // if it is a shooter cell and shooter's direction is not visible, use other directions not not visible
            if (cellView.HasProperty<LEGenerator>())
            {
                var grid = LevelEditorController.current.grid;
                Vector2 v2 = DirectionUtil.dirToV2(dir);
                if (grid.HasVisibleCell(_model.row - (int)v2.y, _model.col - (int)v2.x))
                {
                    // shooting down first, if there are no available empty cells shooting up, shooting right and shooting left
                    if (!grid.HasVisibleCell(_model.row + 1, _model.col))
                    {
                        cellDir = Direction.Down;
                    }
                    else if (!grid.HasVisibleCell(_model.row - 1, _model.col))
                    {
                        cellDir = Direction.Up;
                    }
                    else if (!grid.HasVisibleCell(_model.row, _model.col - 1))
                    {
                        cellDir = Direction.Right;
                    }
                    else if (!grid.HasVisibleCell(_model.row, _model.col + 1))
                    {
                        cellDir = Direction.Left;
                    }
                    // else they are all occupied, do not go outside the grid
                }
            }

            // Excludes hidden and locked properties.
            var properties = cellView.GetProperties(false, false);
            AddProperties(properties);
            for (int i = 0, imax = properties.Length; i < imax; ++i)
            {
                var property = properties[i];
                Type type = property.GetType();
                // Updates this cell's instance for the type. After AddProperty, this may be the
                // earlier property that took the copied values or a fresh clone.
                _properties[type].UpdateDirection(property is LEDirection ? cellDir : dir, false, true);
            }
            // as AddProperties will call OrderProperties at the end, we can omit order here...
        }

        /// <summary>
        /// Makes this cell match cellView. If the source has a border, every property here is
        /// removed, the border is copied into the existing one or cloned, and nothing else is
        /// copied. Otherwise any border here is destroyed, own properties whose type the source
        /// lacks are removed, and the source's filtered properties are added or merged.
        /// </summary>
        public void CopyFrom(LECellView cellView, bool includeHidden = false, bool includeLocked = true)
        {
            var otherBorderProperty = cellView.GetComponentInChildren<LECellBorder>();
            var border = this.GetComponentInChildren<LECellBorder>();
            if (otherBorderProperty != null)
            {
                RemoveAllProperties(true, true, true);
                if (border != null)
                {
                    border.CopyFrom(otherBorderProperty);
                }
                else
                {
                    // The clone is reparented without keeping its world position and named by its
                    // itemName.
                    border = GameObject.Instantiate(otherBorderProperty);
                    border.name = border.itemName;
                    border.transform.SetParent(transform, false);
                }
                return;
            }
            else
            {
                if (border != null)
                {
                    GameObject.Destroy(border.gameObject);
                }
            }

            // Only properties passing the same filters are candidates for removal, so hidden or
            // locked ones survive a default copy.
            var myProperties = GetProperties(includeHidden, includeLocked);
            for (int i = 0, imax = myProperties.Length; i < imax; i++)
            {
                Type type = myProperties[i].GetType();
                if (!cellView._properties.ContainsKey(type))
                {
                    RemoveProperty(type);
                }
            }
            AddProperties(cellView, includeHidden, includeLocked);
        }

        /// <summary>
        /// Only the GameObject's active state changes; absent types are ignored.
        /// </summary>
        public void SetPropertyVisible(Type propertyType, bool visible)
        {
            LECellProperty p = null;
            _properties.TryGetValue(propertyType, out p);
            if (p != null)
            {
                p.gameObject.SetActive(visible);
            }
        }

        /// <summary>
        /// Removes the border and every property, including hidden, locked and LEDisable ones.
        /// </summary>
        public void Clear()
        {
            var border = this.GetComponentInChildren<LECellBorder>();
            if (border != null)
            {
                GameObject.Destroy(border.gameObject);
            }

            RemoveAllProperties(true, true, true);
        }

        #endregion // Public Methods
        #region Private Methods

        /// <summary>
        /// A property's z is the manager's z order for its type plus the substep offset.
        /// </summary>
        private float GetPropertyPosZ(Type propertyType, int substeps)
        {
            return LECellViewManager.Current.GetPropertyZOrder(propertyType) +
                substeps * PROPERTY_Z_ORDER_SUBSTEP;
        }

        /// <summary>
        /// Picks one of two 100x100 regions of the grid's tiles texture by checkerboard parity:
        /// (row+col)%2 is 0 or ±1, and times 15 with Abs this gives 0 or 15. Offset 0 gives x=y=3;
        /// offset 15 gives x=3+15/4*104=315 and y=3+15%4*104=315.
        /// </summary>
        private void AddTile()
        {
            int row = _model.row;
            int col = _model.col;
            int tilesTextureOffset = Mathf.Abs((row + col) % 2 * 15);
            var rect = new Rect(0, 0, 100, 100);
            rect.x = 3 + tilesTextureOffset / 4 * 104;
            rect.y = 3 + tilesTextureOffset % 4 * 104;
            Sprite sprite = null;
            // Sprites are cached in a static dictionary keyed by rect, so every cell shares the
            // same sprite objects.
            if (!_tileSprites.TryGetValue(rect, out sprite))
            {
                var tilesTexture = LevelEditorController.current.grid.tilesTexture;
                sprite = Sprite.Create(tilesTexture, rect, new Vector2(0.5f, 0.5f), 100);
                _tileSprites.Add(rect, sprite);
            }
            // Created once; later calls only swap the sprite. Its z is set one step beyond the
            // first property type's z, the largest value the manager hands out.
            if (_tile == null)
            {
                _tile = new GameObject("Tile");
                _tile.AddComponent<SpriteRenderer>();
                TransformUtil.AddChild(transform, _tile.transform, false);
                var pos = _tile.transform.position;
                pos.z = LECellViewManager.Current.GetBottomMostPropertyZOrder() + 1;
                _tile.transform.position = pos;
            }
            var spriteRenderer = _tile.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
        }

        /// <summary>
        /// Walks the manager's type list in order, making each held property the last sibling in
        /// turn, so sibling order ends up matching that list. Grid cells get the type's z plus
        /// row*12+col substeps, so neighbouring cells differ slightly in depth; UI cells get z 0.
        /// Returns at once without a manager.
        /// </summary>
        private void OrderProperties()
        {
            if (LECellViewManager.Current == null) return;

            int count = _properties.Count;
            if (count > 0)
            {
                bool isUI = this.isUI;
                var types = LECellViewManager.Current.GetAllPropertyTypes();
                for (int i = 0, imax = types.Length; i < imax; ++i)
                {
                    var type = types[i];
                    LECellProperty property;
                    if (_properties.TryGetValue(type, out property))
                    {
                        float posZ = 0;

                        if (!isUI)
                        {
                            int posZSubsteps = 0;
                            if (_model != null)
                            {
                                posZSubsteps += _model.row * 12 + _model.col;
                            }
                            posZ = GetPropertyPosZ(type, posZSubsteps);
                        }
                        property.transform.SetAsLastSibling();
                        TransformUtil.SetPositionZ(property.transform, posZ, true);

                        // Stops once every held property has been placed; a property whose type is
                        // missing from the manager's list is never placed.
                        count--;
                        // all types are traversed
                        if (count == 0)
                        {
                            break;
                        }
                    }
                }
            }
        }
        #endregion // Private Methods

        #region Teleporter Specific

        /// <summary>
        /// Sets the id on the LETeleporter property; a cell without one is left unchanged.
        /// </summary>
        public void AdjustTeleporterId(int id)
        {
            if (_properties.ContainsKey(typeof(LETeleporter)))
            {
                var teleporter = _properties[typeof(LETeleporter)] as LETeleporter;
                teleporter.id = id;
            }
        }

        #endregion

        #region Static Variables

        /// <summary>
        /// Static and only ever added to by AddTile, so sprites outlive individual cells.
        /// </summary>
        static private Dictionary<Rect, Sprite> _tileSprites = new Dictionary<Rect, Sprite>();

        #endregion
    }
}
