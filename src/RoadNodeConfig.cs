/*
 * Holds one road node's configuration. Only the entry and exit sides are read from JSON and
 * written back to it. id, row, col, cameraMoveToId, nextIndex and preIndex are set elsewhere and
 * are never serialized here.
 */
using System.Collections.Generic;
using QuabeRex.Utils;

/// <summary>
/// 路径的配置
/// </summary>
public class RoadNodeConfig
{
	/// <summary>
	/// The sides are readonly, so only a constructor can set them. The parameterless constructor
	/// leaves both at the enum's zero value.
	/// </summary>
	public readonly RoadNodeModel.NextRoadNodeDirection entrySide;
	public readonly RoadNodeModel.NextRoadNodeDirection exitSide;
	public int id;
	public int row;
	public int col;
	public int cameraMoveToId = -1;
	public int nextIndex;
	public int preIndex;

	public RoadNodeConfig()
	{
	}

	public RoadNodeConfig(Dictionary<string, MTJSONObject> json)
	{
		// A missing entrySide or exitSide key falls back to None instead of throwing.
		if (json.ContainsKey("entrySide"))
		{
			entrySide = (RoadNodeModel.NextRoadNodeDirection)json["entrySide"].i;
		}
		else
		{
			entrySide = RoadNodeModel.NextRoadNodeDirection.None;
		}

		if (json.ContainsKey("exitSide"))
		{
			exitSide = (RoadNodeModel.NextRoadNodeDirection)json["exitSide"].i;
		}
		else
		{
			exitSide = RoadNodeModel.NextRoadNodeDirection.None;
		}
	}

	public MTJSONObject GetJsonData()
	{
		MTJSONObject ret = MTJSONObject.CreateDict();
		ret.Add("exitSide", (int)exitSide);
		ret.Add("entrySide", (int)entrySide);

		return ret;
	}
}
