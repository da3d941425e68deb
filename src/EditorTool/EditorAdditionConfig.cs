/*
 * Holds the type and hit points of a board addition for the editor and converts them to and from
 * JSON, storing the enum as an int under type and the points under hp; the parameterless Init sets
 * a one-hp ice layer.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;
using QuabeRex.Utils;

namespace EditorTool
{
	public class EditorAdditionConfig : MonoBehaviour
	{
		public AdditionType type;
		public int hp;
		
		public void Init()
		{
			type = AdditionType.IceLayer;
			hp = 1;
		}
		
		public void Init(AdditionType type, int hp)
		{
			this.type = type;
			this.hp = hp;
		}
		
		public void Init(Dictionary<string, MTJSONObject>json)
		{
			type = (AdditionType)json["type"].i;
			hp = json["hp"].i;
		}
		
		public string GetResource()
		{
			return type.ToString();
		}
		
		public MTJSONObject GetJsonData()
		{
			MTJSONObject cof = MTJSONObject.CreateDict();
			
			cof.Add("type", (int)type);
			cof.Add("hp", hp);
			
			return cof;
		}
	}
}
