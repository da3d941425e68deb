/*
 * Holds the editor settings for one generated element entry and a list of such entries, and
 * converts both to and from MTJSONObject trees. Each entry has an element identity, spawn limits
 * and a stop flag. The list model calls the per-entry Deserialize and Serialize index by index. It
 * reuses entry objects and JSON nodes that already sit at the same position and trims whatever is
 * left over. Each entry writes only values above their defaults and removes the key otherwise, so
 * an omitted key reads back as the default that Deserialize passes to GetInt or GetBool.
 */
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;
using DG.Tweening;
using System.Linq;
using UnityEngine.UI;
using System;

namespace LevelEditor {
	public class LEGenElimElemModel {
		
		public ElementType type;
		public int subtype;
		public ElementColor color;
		public int hp;
		public int maxGeneratePerRound;
		public int maxGenerateTotal;
		public int maxOnBoard;
		public bool continuesElimStop;
		
		public LEGenElimElemModel() {
			this.Reset();
		}
		
		public void Reset() {
			this.type = ElementType.Jelly;
			this.subtype = 0;
			this.color = ElementColor.Blue;
			this.hp = 1;
			this.maxGeneratePerRound = 0;
			this.maxGenerateTotal = 0;
			this.maxOnBoard = 0;
			this.continuesElimStop = false;
		}
		
		public void CopyFrom(LEGenElimElemModel other) {
			this.type = other.type;
			this.subtype = other.subtype;
			this.color = other.color;
			this.hp = other.hp;
			this.maxGeneratePerRound = other.maxGeneratePerRound;
			this.maxGenerateTotal = other.maxGenerateTotal;
			this.maxOnBoard = other.maxOnBoard;
			this.continuesElimStop = other.continuesElimStop;
		}
		
		/// <summary>
		/// Without an "element" node the identity becomes None, not the Jelly/Blue values that
		/// Reset picks. The spawn keys and the stop flag are read from the top level of data,
		/// beside "element", not inside it.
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
			
			this.maxGeneratePerRound = data.GetInt("maxSpawnPerRound", 0);
			this.maxGenerateTotal = data.GetInt("maxSpawnTotal", 0);
			this.maxOnBoard = data.GetInt("maxOnBoard", 0);
			this.continuesElimStop = data.GetBool("continuesElimStop", false);
		}

		/// <summary>
		/// An existing dict passed in is updated in place. Keys this method does not name are left
		/// untouched, while keys for default values are removed.
		/// </summary>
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
			
			// Zero or negative subtypes are dropped from the JSON, so a subtype of -1 reads back
			// as 0.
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
			
			// hp is written only above 1. Values such as 0 or -3 are removed and read back as 1
			// through the GetInt default.
			if(this.hp > 1) {
				data["element"].Set("hp", this.hp, true);
			} else {
				data["element"].Remove("hp");
			}
			
			// A limit of 0 or below is removed, and Deserialize turns the missing key back into 0.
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
			
			if(this.maxOnBoard > 0) {
				data.Set("maxOnBoard", this.maxOnBoard, true);
			} else {
				data.Remove("maxOnBoard");
			}
			
			if(this.continuesElimStop) {
				data.Set("continuesElimStop", this.continuesElimStop, true);
			} else {
				data.Remove("continuesElimStop");
			}
			
			return data;
		}
		
	} // end class
	
	public class LEGenElimModel {
		
		/// <summary>
		/// Entries are held by reference. The constructor copies the array into a new list, but not
		/// the entries themselves.
		/// </summary>
		private List<LEGenElimElemModel> _elements;
		
		public LEGenElimModel(LEGenElimElemModel[] elements = null) {
			if(elements != null) {
				this._elements = new List<LEGenElimElemModel>(elements);
			} else {
				this._elements = new List<LEGenElimElemModel>();
			}
		}
		
		public int elementCount {
			get {
				return this._elements.Count;
			}
		}
		
		/// <summary>
		/// An out-of-range index returns null here, whereas RemoveElementAt passes the index
		/// straight to List.RemoveAt, which throws ArgumentOutOfRangeException.
		/// </summary>
		public LEGenElimElemModel GetElementAt(int index) {
			if(index >= 0 && index < this._elements.Count) {
				return this._elements[index];
			}
			return null;
		}
		
		public void AddElement(LEGenElimElemModel element) {
			this._elements.Add(element);
		}
		
		public void RemoveElementAt(int index) {
			this._elements.RemoveAt(index);
		}
		
		public void Clear() {
			this._elements.Clear();
		}
		
		/// <summary>
		/// data must be a list node. Entries already held are re-read in place, so references
		/// handed out by GetElementAt stay valid. For example, 3 entries and a 2-item list re-read
		/// entries 0 and 1 and drop entry 2.
		/// </summary>
		public void Deserialize(MTJSONObject data) {
			List<MTJSONObject> elementList = data.list;
			
			for(int i = 0, icnt = elementList.Count; i < icnt; ++ i) {
				if(i >= this._elements.Count) {
					this._elements.Add(new LEGenElimElemModel());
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
			
			// Existing JSON nodes at the same index are updated rather than replaced, which keeps
			// any extra keys they carry. With 2 entries and a 4-node list, nodes 0 and 1 are
			// rewritten and RemoveRange(2, 2) drops the rest.
			for(int i = 0, icnt = this._elements.Count; i < icnt; ++ i) {
				LEGenElimElemModel element = this._elements[i];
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
