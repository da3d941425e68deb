/*
 * Edits one round-based generator entry and keeps a list of them. LEGenRoundElem shows the entry's
 * element icon and five input fields and writes edits back into its model. LEGenRoundElemModel
 * holds the element identity, a comma-separated initial countdown text, spawn interval bounds and
 * spawn limits, and maps them to MTJSONObject. LEGenRoundModel reads and writes a JSON list of
 * entries, matching entries and nodes by index, reusing them in place and trimming surplus.
 * Serialization omits values at or below their defaults, and omitted keys read back with those
 * defaults.
 */
using System;
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace LevelEditor {
	public class LEGenRoundElem : MonoBehaviour {
		
		public Image icon;
		public InputField inputInitCount;
		public InputField inputMinInterval;
		public InputField inputMaxInterval;
		public InputField inputMaxGeneratePerRound;
		public InputField inputMaxGenerateTotal;
		
		public LEGenRoundElemModel model = new LEGenRoundElemModel();
		
		void Start() {
			this.UpdateView();
		}
		
		/// <summary>
		/// The icon is hidden when LEAssets returns no sprite, and a sibling "IconDel" is hidden if
		/// found. initCount is shown as raw text, unlike the numeric fields.
		/// </summary>
		public void UpdateView() {
			Sprite sprite = LEAssets.current.GetElementSprite(this.model.type, this.model.subtype.ToString(), this.model.color, this.model.hp, false);
			this.icon.sprite = sprite;
			this.icon.gameObject.SetActive(sprite != null);
			this.inputInitCount.text = this.model.initCount;
			this.inputMinInterval.text = this.model.minInterval.ToString();
			this.inputMaxInterval.text = this.model.maxInterval.ToString();
			this.inputMaxGeneratePerRound.text = this.model.maxGeneratePerRound.ToString();
			this.inputMaxGenerateTotal.text = this.model.maxGenerateTotal.ToString();
			
			Transform iconDel = this.icon.transform.parent.Find("IconDel");
			if (iconDel != null) {
				iconDel.gameObject.SetActive(false);
			}
		}
		
		/// <summary>
		/// Stored exactly as typed. Serialize later turns it into the "initCountDown" list through
		/// LELevelModel.SplitIntsStringToMTJSONList.
		/// </summary>
		public void OnInputInitCountEndEdit(string text) {
			this.model.initCount = text;
		}
		
		/// <summary>
		/// Empty text becomes 0 for all four numeric fields, and int.Parse throws FormatException
		/// on any other non-numeric input.
		/// </summary>
		public void OnInputMinIntervalEndEdit(string text) {
			this.model.minInterval = string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
		}
		
		public void OnInputMaxIntervalEndEdit(string text) {
			this.model.maxInterval = string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
		}
		
		public void OnInputMaxGeneratePerRoundEndEdit(string text) {
			this.model.maxGeneratePerRound = string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
		}
		
		public void OnInputMaxGenerateTotalEndEdit(string text) {
			this.model.maxGenerateTotal = string.IsNullOrEmpty(text) ? 0 : int.Parse(text);
		}
		
	} // end class
	
	public class LEGenRoundElemModel {
		
		public ElementType type;
		public int subtype;
		public ElementColor color;
		public int hp;
		/// <summary>
		/// Comma-separated text form of the "initCountDown" JSON list. Reset sets it to "0".
		/// </summary>
		public string initCount;
		public int minInterval;
		public int maxInterval;
		public int maxGeneratePerRound;
		public int maxGenerateTotal;
		
		public LEGenRoundElemModel() {
			this.Reset();
		}
		
		public void Reset() {
			this.type = ElementType.Jelly;
			this.subtype = 0;
			this.color = ElementColor.Blue;
			this.hp = 1;
			this.initCount = "0";
			this.minInterval = 0;
			this.maxInterval = 0;
			this.maxGeneratePerRound = 0;
			this.maxGenerateTotal = 0;
		}
		
		public void CopyFrom(LEGenRoundElemModel other) {
			this.type = other.type;
			this.subtype = other.subtype;
			this.color = other.color;
			this.hp = other.hp;
			this.initCount = other.initCount;
			this.minInterval = other.minInterval;
			this.maxInterval = other.maxInterval;
			this.maxGeneratePerRound = other.maxGeneratePerRound;
			this.maxGenerateTotal = other.maxGenerateTotal;
		}
		
		/// <summary>
		/// Without an "element" node the identity becomes None, not Reset's Jelly/Blue. The
		/// countdown, interval and limit keys are read from the top level of data.
		/// </summary>
		public void Deserialize(MTJSONObject data) {
			this.Reset();
			
			if(data["element"] != null) {
				this.type = (ElementType)(int)data["element"]["type"].i;
				this.subtype = data["element"].GetInt("subType", 0);
				this.color = (ElementColor)data["element"].GetInt("color", 0);
				this.hp = data["element"].GetInt("hp", 1);
			} else {
				this.type = ElementType.None;
				this.subtype = 0;
				this.color = ElementColor.None;
				this.hp = 1;
			}
				
			// Converts the initCountDown list into comma-joined text through
			// LELevelModel.JoinMTJSONList.
			this.initCount = LELevelModel.JoinMTJSONList(data["initCountDown"], ",", string.Empty);
			this.minInterval = data.GetInt("minInterval", 0);
			this.maxInterval = data.GetInt("maxInterval", 0);
			this.maxGeneratePerRound = data.GetInt("maxSpawnPerRound", 0);
			this.maxGenerateTotal = data.GetInt("maxSpawnTotal", 0);
		}
		
		public MTJSONObject Serialize(MTJSONObject data = null) {
			// create all nodes
			if(data == null) {
				data = MTJSONObject.CreateDict();
			}
			if(data["element"] == null) {
				data.Add("element", MTJSONObject.CreateDict());
			}
			
			// set all
			data["element"].Set("type", (int)this.type, true);
			
			if(this.subtype > 0) {
				data["element"].Set("subType", this.subtype, true);
			} else {
				data["element"].Remove("subType");
			}
			
			if(this.color != ElementColor.None) {
				data["element"].Set("color", (int)this.color, true);
			} else {
				data["element"].Remove("color");
			}
			
			if(this.hp > 1) {
				data["element"].Set("hp", this.hp, true);
			} else {
				data["element"].Remove("hp");
			}
			
			// Null or empty text removes the key. Otherwise the helper builds the list from the
			// text and receives the existing initCountDown node.
			if(!string.IsNullOrEmpty(this.initCount)) {
				data.Set("initCountDown", LELevelModel.SplitIntsStringToMTJSONList(this.initCount, ",", data["initCountDown"]), true);
			} else {
				data.Remove("initCountDown");
			}
			
			// Interval and limit values of 0 or below remove their keys, which read back as 0.
			// maxGeneratePerRound and maxGenerateTotal map to "maxSpawnPerRound" and
			// "maxSpawnTotal".
			if(this.minInterval > 0) {
				data.Set("minInterval", this.minInterval, true);
			} else {
				data.Remove("minInterval");
			}
			
			if(this.maxInterval > 0) {
				data.Set("maxInterval", this.maxInterval, true);
			} else {
				data.Remove("maxInterval");
			}
			
			if(this.maxGeneratePerRound > 0) {
				data.Set("maxSpawnPerRound", this.maxGeneratePerRound, true);
			} else {
				data.Remove("maxSpawnPerRound");
			}
			
			if(this.maxGenerateTotal > 0) {
				data.Set("maxSpawnTotal", this.maxGenerateTotal, true);
			} else {
				data.Remove("maxSpawnTotal");
			}
			
			return data;
		}
		
	} // end class
	
	public class LEGenRoundModel {
		
		/// <summary>
		/// Entries are held by reference, and the constructor copies only the array, not the
		/// entries.
		/// </summary>
		private List<LEGenRoundElemModel> _elements;
		
		public LEGenRoundModel(LEGenRoundElemModel[] elements = null) {
			if(elements != null) {
				this._elements = new List<LEGenRoundElemModel>(elements);
			} else {
				this._elements = new List<LEGenRoundElemModel>();
			}
		}
		
		public int elementCount {
			get {
				return this._elements.Count;
			}
		}
		
		/// <summary>
		/// Returns null for a bad index, whereas RemoveElementAt lets List.RemoveAt throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public LEGenRoundElemModel GetElementAt(int index) {
			if(index >= 0 && index < this._elements.Count) {
				return this._elements[index];
			}
			return null;
		}
		
		public void AddElement(LEGenRoundElemModel element) {
			this._elements.Add(element);
		}
		
		public void RemoveElementAt(int index) {
			this._elements.RemoveAt(index);
		}
		
		public void Clear() {
			this._elements.Clear();
		}
		
		/// <summary>
		/// data must be a list node. Existing entries are re-read in place, so references from
		/// GetElementAt keep seeing current data. For example, 1 entry and a 3-item list reuse
		/// entry 0 and append two new ones.
		/// </summary>
		public void Deserialize(MTJSONObject data) {
			List<MTJSONObject> elementList = data.list;
			
			for(int i = 0, icnt = elementList.Count; i < icnt; ++ i) {
				if(i >= this._elements.Count) {
					this._elements.Add(new LEGenRoundElemModel());
				}
				this._elements[i].Deserialize(elementList[i]);
			}
			
			if(this._elements.Count > elementList.Count) {
				this._elements.RemoveRange(elementList.Count, this._elements.Count - elementList.Count);
			}
		}
		
		public MTJSONObject Serialize(MTJSONObject data = null) {
			// create all nodes
			if(data == null) {
				data = MTJSONObject.CreateList();
			}
			
			// set all
			List<MTJSONObject> elementList = data.list;
			
			// Nodes at matching indexes are rewritten in place, keeping keys the entry does not
			// manage, then new nodes are appended and surplus ones removed. For example, 2 entries
			// over 5 nodes call RemoveRange(2, 3).
			for(int i = 0, icnt = this._elements.Count; i < icnt; ++ i) {
				LEGenRoundElemModel element = this._elements[i];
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
