/*
 * Scene singleton that lists every cell property type through the children of
 * fullPropertyCellViewPrefab, and derives names, types, clones and z orders from them. The prefab
 * array, type array and z-order dictionary are filled lazily on first use and never rebuilt. The
 * prefab must therefore be assigned before any call, and its children must not change afterwards.
 * Child order defines type order: the first type gets the largest z value and the last gets 0, and
 * LECellView uses that order for sibling and depth sorting.
 */
using System;

using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Object = UnityEngine.Object;


namespace LevelEditor
{
    public class LECellViewManager : MonoBehaviour
    {
        #region Constants

        /// <summary>
        /// Gap between the z orders of neighbouring types in the prefab list.
        /// </summary>
        const float PROPERTY_Z_ORDER_STEP = 1f;

        #endregion // Constants

        #region Static Variables

        /// <summary>
        /// Set in Awake and cleared in OnDestroy; LECellView.OrderProperties checks it for null.
        /// </summary>
        static LECellViewManager _current;

        #endregion // Static Variables

        #region Properties

        public static LECellViewManager Current
        {
            get { return _current; }
        }

        #endregion // Properties

        #region Variables

        public LECellView fullPropertyCellViewPrefab;

        LECellProperty[] _allPropertyPrefabs;

        Type[] _allPropertyTypes;

        Dictionary<Type, float> _allPropertyZOrders;

        #endregion

        #region MonoBehaviour Event Handling

        void Awake()
        {
            _current = this;
        }

        void OnDestroy()
        {
            _current = null;
        }

        #endregion // MonoBehaviour Event Handling

        #region Public Methods

        public LECellView CreateFullPropertyCellView()
        {
            return GameObject.Instantiate(fullPropertyCellViewPrefab);
        }

        /// <summary>
        /// Clones the first prefab whose runtime type equals T exactly and names it; returns null
        /// when none matches.
        /// </summary>
        public T CreateCellProperty<T>() where T : LECellProperty
        {
            Type type = typeof(T);
            var prefabs = GetAllPropertyPrefabs();
            for (int i = 0; i < prefabs.Length; i++)
            {
                if (prefabs[i].GetType() == type)
                {
                    var clone = GameObject.Instantiate(prefabs[i]);
                    clone.name = clone.PropertyName();
                    return clone as T;
                }
            }
            return null;
        }

        public string GetPropertyName<T>() where T : LECellProperty
        {
            Type type = typeof(T);
            return GetPropertyName(type);
        }

        /// <summary>
        /// Linear search over the prefabs by exact runtime type; null when the type is not listed.
        /// </summary>
        public string GetPropertyName(Type propertyType)
        {
            var prefabs = GetAllPropertyPrefabs();
            for (int i = 0; i < prefabs.Length; i++)
            {
                if (prefabs[i].GetType() == propertyType)
                {
                    return prefabs[i].PropertyName();
                }
            }
            return null;
        }

        /// <summary>
        /// Linear search by PropertyName; the first match wins, and null when none matches.
        /// </summary>
        public Type GetPropertyType(string propertyName)
        {
            var prefabs = GetAllPropertyPrefabs();
            for (int i = 0; i < prefabs.Length; i++)
            {
                if (prefabs[i].PropertyName() == propertyName)
                {
                    return prefabs[i].GetType();
                }
            }
            return null;
        }

        public LECellProperty[] GetAllPropertyPrefabs()
        {
            if (_allPropertyPrefabs == null)
            {
                // Same order as the prefab's hierarchy, read with GetComponentsInChildren's
                // default arguments.
                _allPropertyPrefabs = fullPropertyCellViewPrefab.GetComponentsInChildren<LECellProperty>();
            }
            return _allPropertyPrefabs;
        }

        public Type[] GetAllPropertyTypes()
        {
            // Parallel to the prefab array, so index i of both describes the same property.
            if (_allPropertyTypes == null)
            {
                var prefabs = GetAllPropertyPrefabs();
                _allPropertyTypes = new Type[prefabs.Length];
                for (int i = 0, imax = prefabs.Length; i < imax; ++i)
                {
                    _allPropertyTypes[i] = prefabs[i].GetType();
                }
            }
            return _allPropertyTypes;
        }

        public float GetPropertyZOrder<T>() where T : LECellProperty
        {
            Type type = typeof(T);
            return GetPropertyZOrder(type);
        }

        // cells with higher z-order will be found in the top
        public float GetPropertyZOrder(Type propertyType)
        {
            if (_allPropertyZOrders == null)
            {
                var propertyTypes = GetAllPropertyTypes();
                _allPropertyZOrders = new Dictionary<Type, float>(propertyTypes.Length);
                for (int i = 0, imax = propertyTypes.Length; i < imax; ++i)
                {
                    // Index i of n types gets (n - 1 - i) * step; with 5 types, the first gets 4
                    // and the last 0.
                    _allPropertyZOrders.Add(propertyTypes[i], (imax - 1 - i) * PROPERTY_Z_ORDER_STEP);
                }
            }
            float z = 0;
            // Unknown types fall back to 0, the same value as the last listed type.
            _allPropertyZOrders.TryGetValue(propertyType, out z);
            return z;
        }

        public float GetTopMostPropertyZOrder()
        {
            var propertyTypes = GetAllPropertyTypes();
            return GetPropertyZOrder(propertyTypes[propertyTypes.Length - 1]);
        }

        public float GetBottomMostPropertyZOrder()
        {
            var propertyTypes = GetAllPropertyTypes();
            return GetPropertyZOrder(propertyTypes[0]);
        }

        #endregion // Public Methods
    }
}
