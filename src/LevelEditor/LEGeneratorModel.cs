/*
 * Holds one level generator's settings for the editor and converts them to and from a JSON-style
 * dictionary. Deserialize fills the element weights, four condition sub-models and the red-carpet
 * flag, and clears any sub-model whose key is absent. Serialize writes them back, optionally into
 * an existing dictionary so that keys it doesn't manage survive, and removes keys for empty
 * sections. The two Copy methods move one weighted element between an LEElementWeight and its
 * dictionary entry.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

namespace LevelEditor
{
	public class LEGeneratorModel
	{
		int _id;
		/// <summary>
		/// Dictionary holding a "mode" value and an "elemWeights" list; the elemWeights property
		/// exposes only that inner list.
		/// </summary>
		MTJSONObject _elemWeights;
		LEGenDefaultModel _def;
		LEGenPresetQueueModel _presetQueue;
		LEGenRoundModel _round;
		LEGenElimModel _elim;

		public bool elemWeightsEnabled;
		public bool geneRedCarpetRolls;

		public LEGeneratorModel(int id)
		{
			this._id = id;

			this._def = new LEGenDefaultModel(null);
			this._presetQueue = new LEGenPresetQueueModel(1, null);
			this._round = new LEGenRoundModel(null);
			this._elim = new LEGenElimModel(null);

			elemWeightsEnabled = false;
			this._elemWeights = MTJSONObject.CreateDict();
			this._elemWeights.Add("mode", 0);
			this._elemWeights.Add("elemWeights", MTJSONObject.CreateList());

			geneRedCarpetRolls = false;
		}

		public int id { get { return this._id; } }

		public MTJSONObject elemWeights { get { return this._elemWeights["elemWeights"]; } }
		public LEGenDefaultModel def { get { return this._def; } }
		public LEGenPresetQueueModel presetQueue { get { return this._presetQueue; } }
		public LEGenRoundModel round { get { return this._round; } }
		public LEGenElimModel elim { get { return this._elim; } }

		public void Deserialize(MTJSONObject data)
		{
			this._id = data.GetInt("generatorID", 0);

			// A "weightedItems" list wins over "generatorWeights" and is wrapped with mode 0;
			// Serialize then writes it only as "generatorWeights" and drops "weightedItems".
			if(data["weightedItems"] != null)
			{
				this.elemWeightsEnabled = true;
				this._elemWeights.Set("mode", 0, true);
				this._elemWeights.Set("elemWeights", data["weightedItems"].Clone(), true);
			} else
			{
				this.elemWeightsEnabled = data["generatorWeights"] != null;
				if(this.elemWeightsEnabled)
				{
					// Replaces the whole dictionary with a copy, so the elemWeights property reads
					// the "elemWeights" key of the loaded data.
					this._elemWeights = data["generatorWeights"].Clone();
				} else
				{
					this._elemWeights.Set("mode", 0, true);
					// Keeps the existing dictionary object and only empties its list.
					this._elemWeights["elemWeights"].list.Clear();
				}
			}

			if(data["geneConditionDefault"] != null)
			{ this._def.Deserialize(data["geneConditionDefault"]); }
			else
			{ this._def.Clear(); }

			if(data["geneConditionPresetQueue"] != null)
			{ this._presetQueue.Deserialize(data["geneConditionPresetQueue"]); }
			else
			{ this._presetQueue.Clear(); }

			if(data["geneConditionElim"] != null)
			{ this._elim.Deserialize(data["geneConditionElim"]); }
			else
			{ this._elim.Clear(); }

			if(data["geneConditionRound"] != null)
			{ this._round.Deserialize(data["geneConditionRound"]); }
			else
			{ this._round.Clear(); }

			this.geneRedCarpetRolls = data.GetBool("geneRedCarpetRolls", false);
		}

		public MTJSONObject Serialize(MTJSONObject data = null)
		{
			if(data == null)
			{ data = MTJSONObject.CreateDict(); }

			data.Set("generatorID", this._id, true);

			if(elemWeightsEnabled)
			{
				data.Set("generatorWeights", _elemWeights.Clone(), true);
				data.Remove("weightedItems");
			} else
			{
				data.Remove("weightedItems");
				data.Remove("generatorWeights");
			}

			// The default condition is kept unless weights are enabled with an empty list; for
			// example, enabled with 0 entries removes "geneConditionDefault".
			if(!this.elemWeightsEnabled || this._elemWeights["elemWeights"].count > 0)
			{
				MTJSONObject def = data["geneConditionDefault"];
				if(def != null)
				{
					this._def.Serialize(def);
				}
				else
				{ data.Add("geneConditionDefault", this._def.Serialize()); }
			}
			else
			{ data.Remove("geneConditionDefault"); }

			// The preset queue, round and elim sections are written only when they hold at least
			// one element; otherwise any stale key is removed.
			if(this._presetQueue.elementCount > 0)
			{
				MTJSONObject pq = data["geneConditionPresetQueue"];
				if(pq != null)
				{ this._presetQueue.Serialize(pq); }
				else
				{ data.Add("geneConditionPresetQueue", this._presetQueue.Serialize()); }
			}
			else
			{ data.Remove("geneConditionPresetQueue"); }

			if(this._round.elementCount > 0)
			{
				MTJSONObject round = data["geneConditionRound"];
				if(round != null)
				{ this._round.Serialize(round); }
				else
				{ data.Add("geneConditionRound", this._round.Serialize()); }
			}
			else
			{ data.Remove("geneConditionRound"); }

			if(this._elim.elementCount > 0)
			{
				MTJSONObject elim = data["geneConditionElim"];
				if(elim != null)
				{ this._elim.Serialize(elim); }
				else
				{ data.Add("geneConditionElim", this._elim.Serialize()); }
			}
			else
			{ data.Remove("geneConditionElim"); }

			data.Set("geneRedCarpetRolls", geneRedCarpetRolls, true);

			return data;
		}
	
		public void CopyElemWeightToData(LEElementWeight elemWeight, MTJSONObject data)
		{
			MTJSONObject elemType = data["element"];
			if(elemType == null)
			{
				elemType = MTJSONObject.CreateDict();
				data.Add("element", elemType);
			}
			
			elemType.Set("type", (int)elemWeight.type, true);
			// Default values are omitted: subType of 0 or below, color 0 and hp of 1 or below are
			// removed. CopyDataToElemWeight restores 0, 0 and 1, so hp 1 round-trips unchanged.
			if(elemWeight.subType > 0)
			{ elemType.Set("subType", elemWeight.subType, true); }
			else
			{ elemType.Remove("subType"); }

			if(elemWeight.color != 0)
			{ elemType.Set("color", (int)elemWeight.color, true); }
			else
			{ elemType.Remove("color"); }
			
			if(elemWeight.hp > 1)
			{ elemType.Set("hp", elemWeight.hp, true); }
			else
			{ elemType.Remove("hp"); }

			data.Set("weight", elemWeight.weight, true);
		}
		
		public void CopyDataToElemWeight(MTJSONObject data, LEElementWeight elemWeight)
		{
			// "element.type" and "weight" have no fallback, unlike the optional fields read with
			// GetInt defaults.
			elemWeight.type = (ElementType)data["element"]["type"].i;
			elemWeight.subType = data["element"].GetInt("subType", 0);
			elemWeight.color = (ElementColor)data["element"].GetInt("color", 0);
			elemWeight.hp = data["element"].GetInt("hp", 1);
			
			elemWeight.weight = data["weight"].i;
		}
	}
}
