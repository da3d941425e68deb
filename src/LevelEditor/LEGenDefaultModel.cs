/*
 * Holds default-generation settings for level elements and converts them to and from MTJSONObject.
 * LEGenDefaultElemModel nests the element identity under an "element" dict and keeps the limits at
 * the top level. LEGenDefaultModel keeps an ordered list of these and maps it index by index onto
 * a JSON list. Both Serialize methods can write into an existing object, updating entries in place
 * and trimming surplus ones, so keys not handled here stay in the data passed in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using QuabeRex.Utils;

namespace LevelEditor
{
	/// <summary>
	/// [Serializable] lets Unity store it as a field, as LEGenDefaultElem.model is.
	/// </summary>
	[Serializable]
	public class LEGenDefaultElemModel
	{
		public ElementType type;
		public int subtype;
		public ElementColor color;
		public int hp;
		public int maxLimit;
		public int maxGeneratePerRound;
		public int maxGenerateTotal;
		public int reduceRate;

		public LEGenDefaultElemModel()
		{
			Reset();
		}

		public void Reset()
		{
			type = ElementType.None;
			subtype = 0;
			color = ElementColor.None;
			hp = 1;
			maxLimit = 0;
			maxGeneratePerRound = 0;
			// 99999 is the default total; Deserialize uses the same value when the key is absent.
			maxGenerateTotal = 99999;
			reduceRate = 100;
		}

		public void CopyFrom(LEGenDefaultElemModel other)
		{
			type = other.type;
			subtype = other.subtype;
			color = other.color;
			hp = other.hp;
			maxLimit = other.maxLimit;
			maxGeneratePerRound = other.maxGeneratePerRound;
			maxGenerateTotal = other.maxGenerateTotal;
			reduceRate = other.reduceRate;
		}

		public void Deserialize(MTJSONObject data)
		{
			if(data["element"] != null)
			{
				// Only type is read directly. subType, color and hp fall back to 0, 0 and 1 when
				// missing.
				type = (ElementType)data["element"]["type"].i;
				subtype = data["element"].GetInt("subType", 0);
				color = (ElementColor)data["element"].GetInt("color", 0);
				hp = data["element"].GetInt("hp", 1);
			}
			else
			{
				// Without an "element" dict, the identity takes the same defaults as Reset.
				type = ElementType.None;
				subtype = 0;
				color = ElementColor.None;
				hp = 1;
			}

			// The JSON keys differ from the field names: maxSpawnPerRound, maxSpawnTotal and
			// reductionRate map to maxGeneratePerRound, maxGenerateTotal and reduceRate.
			maxLimit = data.GetInt("maxLimit", 0);
			maxGeneratePerRound = data.GetInt("maxSpawnPerRound", 0);
			maxGenerateTotal = data.GetInt("maxSpawnTotal", 99999);
			reduceRate = data.GetInt("reductionRate", 100);
		}

		public MTJSONObject Serialize(MTJSONObject data = null)
		{
			// With no target a fresh dict is built; otherwise the given one is updated in place
			// and also returned.
			if(data == null) data = MTJSONObject.CreateDict();

			if(data["element"] == null)
				data.Add("element", MTJSONObject.CreateDict());

			data["element"].Set("type", (int)type);
			// Keys whose value equals the Deserialize default are removed instead of written. For
			// example, hp 1 drops "hp", and reading the data back yields 1 again.
			if(subtype > 0)
				data["element"].Set("subType", subtype);
			else
				data["element"].Remove("subType");
			
			if(color != ElementColor.None)
				data["element"].Set("color", (int)color);
			else
				data["element"].Remove("color");
			
			if(hp > 1)
				data["element"].Set("hp", hp);
			else
				data["element"].Remove("hp");
			
			if(maxLimit > 0)
				data.Set("maxLimit", maxLimit);
			else
				data.Remove("maxLimit");
			
			if(maxGeneratePerRound > 0)
				data.Set("maxSpawnPerRound", maxGeneratePerRound);
			else
				data.Remove("maxSpawnPerRound");
			
			// The total is written whenever it is non-negative, so the default 99999 is stored
			// too. Only a negative value removes the key, and Deserialize would then read 99999.
			if(maxGenerateTotal >= 0)
				data.Set("maxSpawnTotal", maxGenerateTotal);
			else
				data.Remove("maxSpawnTotal");
			
			if(reduceRate != 100)
				data.Set("reductionRate", reduceRate);
			else
				data.Remove("reductionRate");
			
			return data;
		}
	}

	public class LEGenDefaultModel
	{
		private List<LEGenDefaultElemModel> _elements;

		// ========================================
		// Constructor

		public LEGenDefaultModel(LEGenDefaultElemModel[] elements = null)
		{
			if(elements != null)
			{
				// The array is copied into a new list, but the element objects stay shared with
				// the caller.
				_elements = new List<LEGenDefaultElemModel>(elements);
			}
			else
			{
				_elements = new List<LEGenDefaultElemModel>();
			}
		}

		public int elementCount 
		{
			get { return _elements.Count; }
		}

		/// <summary>
		/// Out-of-range indices give null instead of throwing. RemoveElementAt has no such check,
		/// so List.RemoveAt throws there.
		/// </summary>
		public LEGenDefaultElemModel GetElementAt(int index)
		{
			if(index >= 0 && index < _elements.Count)
			{
				return _elements[index];
			}
			return null;
		}

		public void AddElement(LEGenDefaultElemModel element)
		{
			_elements.Add(element);
		}

		public void RemoveElementAt(int index)
		{
			_elements.RemoveAt(index);
		}

		public void Clear()
		{
			_elements.Clear();
		}

		/// <summary>
		/// Reuses existing element objects by index, adds new ones when the JSON list is longer and
		/// trims the tail when it is shorter. For example, 3 elements read against 2 JSON entries
		/// leave 2 updated elements.
		/// </summary>
		public void Deserialize(MTJSONObject data)
		{
			List<MTJSONObject> lst = data.list;
			for(int i=0,imax=lst.Count; i<imax; ++i)
			{
				if(i >= _elements.Count) 
				{
					_elements.Add(new LEGenDefaultElemModel());
				}
				_elements[i].Deserialize(lst[i]);
			}

			if(_elements.Count > lst.Count)
			{
				_elements.RemoveRange(lst.Count, _elements.Count - lst.Count);
			}
		}

		/// <summary>
		/// Mirrors Deserialize: existing JSON entries are overwritten in place, extra elements are
		/// appended as new dicts, and surplus entries are removed. The list ends with exactly
		/// elementCount entries.
		/// </summary>
		public MTJSONObject Serialize(MTJSONObject data = null)
		{
			if(data == null) data = MTJSONObject.CreateList();

			List<MTJSONObject> lst = data.list;
			for(int i=0,imax=_elements.Count; i<imax; ++i)
			{
				LEGenDefaultElemModel element = _elements[i];
				if(i < lst.Count)
				{
					element.Serialize(lst[i]);
				}
				else
				{
					lst.Add(element.Serialize());
				}
			}

			if(lst.Count > _elements.Count)
			{
				lst.RemoveRange(_elements.Count, lst.Count - _elements.Count);
			}

			return data;
		}
	}
}
