/*
 * Stores the editor settings for one kept element and a list of them, each convertible to and from
 * MTJSONObject. An entry has an identity, on-board bounds, a start spawn and expected moves. The
 * list model walks the JSON list and its entries in step, reusing objects and nodes at matching
 * indexes and trimming extras on either side. Entry serialization writes only non-default values
 * and removes keys otherwise. expectedMoves is kept as comma-separated text in the model but
 * written as a list through LELevelModel helpers.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;
using DG.Tweening;
using System.Linq;
using UnityEngine.UI;
using System;

namespace LevelEditor {
	public class LEGenKeepElemModel {
		
		public ElementType type;
		public int subtype;
		public ElementColor color;
		public int hp;
		public int minOnBoard;
		public int maxOnBoard;
		public int startSpawn;
		public string expectedMoves;
		
		public LEGenKeepElemModel() {
			this.Reset();
		}
		
		public void Reset() {
			this.type = ElementType.MusicNote;
			this.subtype = 0;
			this.color = ElementColor.Red;
			this.hp = 1;
			this.minOnBoard = 1;
			this.maxOnBoard = 0;
			this.startSpawn = 0;
			this.expectedMoves = "0";
		}
		
		public void CopyFrom(LEGenKeepElemModel other) {
			this.type = other.type;
			this.subtype = other.subtype;
			this.color = other.color;
			this.hp = other.hp;
			this.minOnBoard = other.minOnBoard;
			this.maxOnBoard = other.maxOnBoard;
			this.startSpawn = other.startSpawn;
			this.expectedMoves = other.expectedMoves;
		}
		
		/// <summary>
		/// A missing "element" sets the identity to None instead of Reset's MusicNote/Red. The
		/// on-board, spawn and moves keys sit at the top level of data.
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
			
			// A missing minOnBoard reads as 0 here, although Reset uses 1. Serialize writes it
			// only above 0, so 1 survives a round trip while 0 is omitted and read back as 0.
			this.minOnBoard = data.GetInt("minOnBoard", 0);
			this.maxOnBoard = data.GetInt("maxOnBoard", 0);
			this.startSpawn = data.GetInt("startSpawn", 0);
			// The expectedMoves node becomes comma-joined text through
			// LELevelModel.JoinMTJSONList, and Serialize turns it back into a list with
			// SplitIntsStringToMTJSONList.
			this.expectedMoves = LELevelModel.JoinMTJSONList(data["expectedMoves"], ",", string.Empty);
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
			
			// Values of 0 or below remove the key, which Deserialize reads back as 0.
			if(this.minOnBoard > 0) {
				data.Set("minOnBoard", this.minOnBoard, true);
			} else {
				data.Remove("minOnBoard");
			}
			
			if(this.maxOnBoard > 0) {
				data.Set("maxOnBoard", this.maxOnBoard, true);
			} else {
				data.Remove("maxOnBoard");
			}
			
			if(this.startSpawn > 0) {
				data.Set("startSpawn", this.startSpawn, true);
			} else {
				data.Remove("startSpawn");
			}
			
			// A null or empty string removes the key. Otherwise the text is split on commas, and
			// the current expectedMoves node is handed to the helper along with it.
			if(!string.IsNullOrEmpty(this.expectedMoves)) {
				data.Set("expectedMoves", LELevelModel.SplitIntsStringToMTJSONList(this.expectedMoves, ",", data["expectedMoves"]), true);
			} else {
				data.Remove("expectedMoves");
			}
			
			return data;
		}
	} // end class
	
	public class LEGenKeepModel {
		
		/// <summary>
		/// Entries are held by reference, and the constructor copies the array, not the entries.
		/// GetElementAt returns null on a bad index, but RemoveElementAt throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private List<LEGenKeepElemModel> _elements;
		
		public LEGenKeepModel(LEGenKeepElemModel[] elements = null) {
			if(elements != null) {
				this._elements = new List<LEGenKeepElemModel>(elements);
			} else {
				this._elements = new List<LEGenKeepElemModel>();
			}
		}
		
		public int elementCount {
			get {
				return this._elements.Count;
			}
		}
		
		public LEGenKeepElemModel GetElementAt(int index) {
			if(index >= 0 && index < this._elements.Count) {
				return this._elements[index];
			}
			return null;
		}
		
		public void AddElement(LEGenKeepElemModel element) {
			this._elements.Add(element);
		}
		
		public void RemoveElementAt(int index) {
			this._elements.RemoveAt(index);
		}
		
		/// <summary>
		/// data must be a list node. Held entries are re-read in place so outside references stay
		/// valid, new ones are appended and extras are removed. For example, 4 entries and a 1-item
		/// list leave one entry.
		/// </summary>
		public void Deserialize(MTJSONObject data) {
			List<MTJSONObject> elementList = data.list;

			for(int i = 0, icnt = elementList.Count; i < icnt; ++ i) {
				if(i >= this._elements.Count) {
					this._elements.Add(new LEGenKeepElemModel());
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

			// Existing nodes are rewritten in place, keeping keys the entry does not manage, and
			// surplus nodes past the entry count are removed.
			for(int i = 0, icnt = this._elements.Count; i < icnt; ++ i) {
				LEGenKeepElemModel element = this._elements[i];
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
