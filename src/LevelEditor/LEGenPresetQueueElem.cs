/*
 * Covers a generator's preset queue. It has a small view showing one queued element's icon, the
 * element model, and a queue model holding a cycle count and the ordered entries. The queue model
 * reads and writes a dict with "cycleTimes" and a "presetQueue" list, matching list items to
 * entries by index and trimming extras. Unlike the other generator entries, a queued element is
 * stored as a flat dict of type, subType, color and hp, with no "element" wrapper. The view reads
 * its model only in Start or when UpdateView is called.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace LevelEditor {
	public class LEGenPresetQueueElem : MonoBehaviour {
		
		public Image icon;
		
		public LEGenPresetQueueElemModel model = new LEGenPresetQueueElemModel();
		
		void Start() {
			this.UpdateView();
		}
		
		/// <summary>
		/// The subtype is passed to LEAssets as its number in string form. The icon is hidden when
		/// no sprite comes back, and a sibling named "IconDel" under the icon's parent is hidden
		/// when present.
		/// </summary>
		public void UpdateView() {
			Sprite sprite = LEAssets.current.GetElementSprite(this.model.type, this.model.subtype.ToString(), this.model.color, this.model.hp, false);
			this.icon.sprite = sprite;
			this.icon.gameObject.SetActive(sprite != null);
			Transform iconDel = this.icon.transform.parent.Find("IconDel");
			if (iconDel != null) {
				iconDel.gameObject.SetActive(false);
			}
		}
		
	} // end class
	
	public class LEGenPresetQueueElemModel {
		
		public ElementType type;
		public int subtype;
		public ElementColor color;
		public int hp;
		
		public LEGenPresetQueueElemModel() {
			this.Reset();
		}
		
		public void Reset() {
			this.type = ElementType.None;
			this.subtype = 0;
			this.color = ElementColor.None;
			this.hp = 1;
		}

		public void CopyFrom(LEGenPresetQueueElemModel other) {
			this.type = other.type;
			this.subtype = other.subtype;
			this.color = other.color;
			this.hp = other.hp;
		}
		
		/// <summary>
		/// type is read directly from data, not from an "element" node. subType, color and hp fall
		/// back to 0, 0 and 1 when absent.
		/// </summary>
		public void Deserialize(MTJSONObject data) {
			this.Reset();
			
			this.type = (ElementType)(int)data["type"].i;
			this.subtype = data.GetInt("subType", 0);
			this.color = (ElementColor)data.GetInt("color", 0);
			this.hp = data.GetInt("hp", 1);
		}
		
		public MTJSONObject Serialize(MTJSONObject data = null) {
			// create all nodes
			if(data == null) {
				data = MTJSONObject.CreateDict();
			}
			
			// set all
			data.Set("type", (int)this.type, true);
			
			// As in the other models, subtype and hp are written only above their defaults of 0
			// and 1, and color only when it is not None.
			if(this.subtype > 0) {
				data.Set("subType", this.subtype, true);
			} else {
				data.Remove("subType");
			}
			
			if(this.color != ElementColor.None) {
				data.Set("color", (int)this.color, true);
			} else {
				data.Remove("color");
			}
			
			if(this.hp > 1) {
				data.Set("hp", this.hp, true);
			} else {
				data.Remove("hp");
			}
			
			return data;
		}
	} // end class
	
	public class LEGenPresetQueueModel {
		
		/// <summary>
		/// Number of queue cycles. It defaults to 1 and is written to JSON only when above 1.
		/// </summary>
		private int _cycles;
		private List<LEGenPresetQueueElemModel> _elements;
		
		public LEGenPresetQueueModel(int cycles = 1, LEGenPresetQueueElemModel[] elements = null) {
			this._cycles = cycles;
			if(elements != null) {
				this._elements = new List<LEGenPresetQueueElemModel>(elements);
			} else {
				this._elements = new List<LEGenPresetQueueElemModel>();
			}
		}
		
		public int cycles {
			get {
				return this._cycles;
			}
			set {
				this._cycles = value;
			}
		}
		
		public int elementCount {
			get {
				return this._elements.Count;
			}
		}
		
		public LEGenPresetQueueElemModel GetElementAt(int index) {
			if(index >= 0 && index < this._elements.Count) {
				return this._elements[index];
			}
			return null;
		}
		
		public void AddElement(LEGenPresetQueueElemModel element) {
			this._elements.Add(element);
		}
		
		public void RemoveElementAt(int index) {
			this._elements.RemoveAt(index);
		}
		
		/// <summary>
		/// Resets cycles to 1 as well as emptying the entries.
		/// </summary>
		public void Clear() {
			this._cycles = 1;
			this._elements.Clear();
		}
		
		public void Deserialize(MTJSONObject data) {
			// A missing "cycleTimes" reads as 1, so a cycles value of 0 that Serialize removed
			// comes back as 1.
			this._cycles = data.GetInt("cycleTimes", 1);
			if(data["presetQueue"] != null) {
				List<MTJSONObject> elementList = data["presetQueue"].list;
				for(int i = 0, icnt = elementList.Count; i < icnt; ++ i) {
					if(i >= this._elements.Count) {
						this._elements.Add(new LEGenPresetQueueElemModel());
					}
					this._elements[i].Deserialize(elementList[i]);
				}
				
				if(this._elements.Count > elementList.Count) {
					this._elements.RemoveRange(elementList.Count, this._elements.Count - elementList.Count);
				}
			} else {
				// No "presetQueue" node means an empty queue.
				this._elements.Clear();
			}
		}
		
		public MTJSONObject Serialize(MTJSONObject data = null) {
			// create all nodes
			if(data == null) {
				data = MTJSONObject.CreateDict();
			}
			
			// set all
			if(this._cycles > 1) {
				data.Set("cycleTimes", this._cycles, true);
			} else {
				data.Remove("cycleTimes");
			}
			
			// The "presetQueue" list is always present in the output, as an empty list when there
			// are no entries.
			if(data["presetQueue"] == null) {
				data["presetQueue"] = MTJSONObject.CreateList();
			}
			List<MTJSONObject> elementList = data["presetQueue"].list;
			// Entries overwrite nodes at matching indexes. For example, 1 entry over 3 nodes
			// rewrites node 0 and removes nodes 1 and 2.
			for(int i = 0, icnt = this._elements.Count; i < icnt; ++ i) {
				LEGenPresetQueueElemModel element = this._elements[i];
				if(i < elementList.Count) {
					element.Serialize(elementList[i]);
				} else {
					elementList.Add(element.Serialize());
				}
			}
			
			if (elementList.Count > this._elements.Count) {
				elementList.RemoveRange(this._elements.Count, elementList.Count - this._elements.Count);
			}
			
			return data;
		}
		
	} // end class
} // end namespace
