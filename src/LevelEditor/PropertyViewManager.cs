/*
 * Builds property panel rows for the whole scene. The manager that last ran Awake is reachable
 * through Current. Each Create method instantiates its prefab and may override the width. Title
 * and layers rows are filled at once; the other rows are returned for the caller to set up.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace LevelEditor {
	public class PropertyViewManager : MonoBehaviour
	{
		/// <summary>
		/// Set in Awake and cleared in OnDestroy; a second manager overwrites the first, and
		/// destroying either one sets it back to null.
		/// </summary>
		private static PropertyViewManager _current;
		public static PropertyViewManager Current {
			get {
				return _current;
			}
		}

		public PropertyTitleView propertyTitleViewPrefab;
		public PropertyDropdownView propertyDropdownViewPrefab;
		public PropertyInputView propertyInputViewPrefab;
		public PropertyToggleView propertyToggleViewPrefab;
		public PropertyImageToggleView propertyImageToggleViewPrefab;
		public PropertyButtonView propertyButtonViewPrefab;
		public PropertyLayersView propertyLayersViewPrefab;

		private void Awake() {
			_current = this;
		}

		private void OnDestroy() {
			_current = null;
		}

		/// <summary>
		/// Changes only the x of sizeDelta: width 300 on a 250×40 prefab gives 300×40. A width of
		/// zero or less, such as the default -1, keeps the prefab width. The Create methods ignore
		/// the returned flag.
		/// </summary>
		private bool ResetSize(RectTransform tranf, float width) {
			if(width > 0) {
				tranf.sizeDelta = new Vector2(width, tranf.sizeDelta.y);
				return true;
			}
			return false;
		}

		public PropertyTitleView CreatePropertyTitleView(string name, Sprite iconSprite = null, float width = -1) {
			// No parent is given, so the caller must attach the row to a layout itself.
			var obj = Instantiate<PropertyTitleView>(propertyTitleViewPrefab);
			ResetSize(obj.transform as RectTransform, width);
			obj.SetView(name, iconSprite);
			return obj;
		}

		public PropertyDropdownView CreateDropdownView(float width = -1) {
			var obj = Instantiate<PropertyDropdownView>(propertyDropdownViewPrefab);
			ResetSize(obj.transform as RectTransform, width);
			return obj;
		}

		public PropertyInputView CreateInputView(float width = -1) {
			var obj = Instantiate<PropertyInputView>(propertyInputViewPrefab);
			ResetSize(obj.transform as RectTransform, width);
			return obj;
		}

		public PropertyToggleView CreateToggleView(float width = -1) {
			var obj = Instantiate<PropertyToggleView>(propertyToggleViewPrefab);
			ResetSize(obj.transform as RectTransform, width);
			return obj;
		}

		public PropertyImageToggleView CreateImageToggleView(float width = -1) {
			var obj = Instantiate<PropertyImageToggleView>(propertyImageToggleViewPrefab);
			ResetSize(obj.transform as RectTransform, width);
			return obj;
		}

		public PropertyButtonView CreateButtonView(float width = -1) {
			var obj = Instantiate<PropertyButtonView>(propertyButtonViewPrefab);
			ResetSize(obj.transform as RectTransform, width);
			return obj;
		}

		public PropertyLayersView CreateLayersView(string[] names, bool[] eyes, bool[] locks, Action<string, bool> onEyeChanged, Action<string, bool> onLockChanged, float width = -1) {
			var obj = Instantiate<PropertyLayersView>(propertyLayersViewPrefab);
			ResetSize(obj.transform as RectTransform, width);
			obj.SetView(names, eyes, locks, onEyeChanged, onLockChanged);
			return obj;
		}
	}
}
