/*
 * Lists layers under a leading "ALL" row, with eye and lock toggles on each row. Row handlers
 * report a layer name and its new state. The ALL toggles copy their state onto each active row.
 * SetView reuses rows, clones extra ones and hides leftovers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PropertyLayersView : MonoBehaviour
{
	public RectTransform items;
	private Toggle toggleEyeAll;
	private Toggle toggleLockAll;

	private string[] _names;
	private Action<string, bool> _onEyeChanged;
	private Action<string, bool> _onLockChanged;

	void OnDestroy() {
		_names = null;
		_onEyeChanged = null;
		_onLockChanged = null;
	}

	public void OnToggleEyeValueChanged(Toggle target) {
		if(target == toggleEyeAll) {
			// Starts at 1 to skip the ALL row and stops at the first inactive row, because SetView
			// keeps the active rows first.
			for(int i = 1, count = items.childCount; i < count; i++) {
				var item = items.GetChild(i) as RectTransform;
				if(!item.gameObject.activeSelf) {
					break;
				}
				item.Find("ToggleEye").GetComponent<Toggle>().isOn = target.isOn;
			}
		} else if(_onEyeChanged != null) {
			// Child i holds names[i - 1], so a toggle in the third child reports names[1].
			var index = target.transform.parent.GetSiblingIndex() - 1;
			_onEyeChanged(_names[index], target.isOn);
		}
	}

	public void OnToggleLockValueChanged(Toggle target) {
		if(target == toggleLockAll) {
			for(int i = 1, count = items.childCount; i < count; i++) {
				var item = items.GetChild(i) as RectTransform;
				if(!item.gameObject.activeSelf) {
					break;
				}
				item.Find("ToggleLock").GetComponent<Toggle>().isOn = target.isOn;
			}
		} else if(_onLockChanged != null) {
			var index = target.transform.parent.GetSiblingIndex() - 1;
			_onLockChanged(_names[index], target.isOn);
		}
	}

	public void SetView(string[] names, bool[] eyes, bool[] locks, Action<string, bool> onEyeChanged, Action<string, bool> onLockChanged) {
		_names = names;
		// The callbacks stay null while the toggles are filled, so no name callback fires during
		// setup.
		_onEyeChanged = null;
		_onLockChanged = null;
		var count = items.childCount;
		var count2 = names.Length + 1;
		RectTransform item = null;
		for(int i = 0; i < count2; i++) {
			if(i < count) {
				item = items.GetChild(i) as RectTransform;
			} else {
				// Clones the row handled in the previous pass, so items needs at least one child
				// row before this runs.
				item = GameObject.Instantiate<RectTransform>(item);
				item.SetParent(items, false);
			}
			item.gameObject.SetActive(true);
			if(i == 0) {
				item.name = "ALL";
				item.Find("TextName").GetComponent<Text>().text = "ALL";
				toggleEyeAll = item.Find("ToggleEye").GetComponent<Toggle>();
				// ALL is on only when no entry is false; an empty array leaves it on.
				toggleEyeAll.isOn = Array.IndexOf(eyes, false) == -1;
				toggleLockAll = item.Find("ToggleLock").GetComponent<Toggle>();
				toggleLockAll.isOn = Array.IndexOf(locks, false) == -1;
			} else {
				var index = i - 1;
				item.name = names[index];
				item.Find("TextName").GetComponent<Text>().text = names[index];
				item.Find("ToggleEye").GetComponent<Toggle>().isOn = eyes[index];
				item.Find("ToggleLock").GetComponent<Toggle>().isOn = locks[index];
			}
		}
		for(int i = count2; i < count; i++) {
			item = items.GetChild(i) as RectTransform;
			item.name = "Item";
			item.gameObject.SetActive(false);
		}

		var size = items.sizeDelta;
		// Each row is 40 units tall and the panel adds another 40, so three names give 160 for the
		// list and 200 overall.
		size.y = count2 * 40;
		items.sizeDelta = size;
		var size2 = (transform as RectTransform).sizeDelta;
		size2.y = size.y + 40;
		(transform as RectTransform).sizeDelta = size2;
		_onEyeChanged = onEyeChanged;
		_onLockChanged = onLockChanged;
	}
}
