/*
 * Builds a map record from parsed JSON: its id, its first and last level ids, and the node count
 * between them.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;
using QuabeRex;

public class MapModel
{
	public int id;
	public int startID;
	public int endID;
	public int nodesCount;
	public int currentLV;

	public MapModel(Dictionary<string, MTJSONObject> conf)
	{
		id = conf["id"].i;
		startID = conf["start"].i;
		endID = conf["end"].i;
		// The range is inclusive, so start 1 and end 20 give 20 nodes.
		nodesCount = endID - startID + 1;
		InitNodes(conf["nodes"].list);
	}

	public static MapModel Instance
	{
		get;
		private set;
	}

	private void InitNodes(List<MTJSONObject> nodeList)
	{
	}
}
