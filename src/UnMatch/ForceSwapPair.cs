/*
 * Recolors nodes of a SimpleGraph so that each disjoint range can produce a three-in-a-row with
 * one swap. For each range, swappable nodes are tried from a random start. Each node is tried with
 * every weighted color it lacks and every pair of neighbor directions. The first layout that fits
 * is dyed and reported through MarkNodeColor. Neighbor lookups stay inside _currentRange, which
 * TryMakeThreeMatch sets before each range.
 */
using UnityEngine;
using System.Collections.Generic;

namespace UnMatch
{
/// <summary>
/// 本类确保至少能交换出一组3消
/// </summary>
public class ForceSwapPair{

	Node[,] nodes;
	SimpleGraph _graph;
	int[] _colorWeights;
	List<KeyValuePair<int, int>> _directionList;

	// 只霸王消去四方不能加入新的颜色 
	bool _checkFour = false;

	GridRange _currentRange;

	public ForceSwapPair(SimpleGraph graph) {
		_graph = graph;
		nodes = graph.nodes;
		_colorWeights = Engine.GetDefaultColorWeights ();
		_checkFour = GameConfig.MATCH_FOURSQUARE;
		InitDirectionlist ();
	}

	/// <summary>
	/// Builds the six unordered pairs of four directions, (0,1) through (2,3), shuffled once so
	/// this instance always tries them in one random order.
	/// </summary>
	void InitDirectionlist() {
		_directionList = new List<KeyValuePair<int, int>> ();
		for (int i =0;i<4;i++){
			for (int j = i + 1; j < 4;j++) {
				_directionList.Add (new KeyValuePair<int, int> (i, j));
			}
		}
		_directionList.Shuffle ();
	}

	public void TryMakeThreeMatch() {
		// Every range is tried in turn, whatever the result.
		for (int i = 0; i < _graph.disjointRanges.Count; i++) {
			_currentRange = _graph.disjointRanges [i];
			if (TryMakeThreeMatchForRange (_currentRange))
				continue;
		}
	}

	public bool TryMakeThreeMatchForRange(GridRange range){
		List<Node> nodeInRange = new List<Node>();
		//生成图之后 去掉不参与消除的 剩下的按次序存放
		for (int row = range.minRow; row <= range.maxRow; ++row)
		{
			for (int col = range.minCol; col <= range.maxCol; ++col)
			{
				if(nodes[row, col] != null && nodes[row, col].swapAble)
					nodeInRange.Add(nodes[row, col]);
			}
		}
		// Each collected node is visited once, wrapping around: with 5 nodes and start 3 the order
		// is 3, 4, 0, 1, 2. An empty range returns false.
		int startIndex = Random.Range (0, nodeInRange.Count);
		for (int i = nodeInRange.Count; i > 0; i--) {
			if (FindPotentialMatchThenDye (nodeInRange [startIndex]))
				return true;
			if(++startIndex >= nodeInRange.Count)
				startIndex = 0;
		}

		return false;
	}


	bool FindPotentialMatchThenDye(Node node){

		for(int colorIndex=0 ; colorIndex < _colorWeights.Length ; colorIndex++)
		{
			// 检测某种颜色是否可行
			if( _colorWeights[colorIndex] <= 0)
				continue;
			ElementColor color = (ElementColor)colorIndex;
			// 检测 与该颜色是否可配对
			if (node.color == color || !node.swapAble)
				continue;
			for (int dircetIndex = 0; dircetIndex < _directionList.Count; dircetIndex ++) {
				int direction1 = _directionList [dircetIndex].Key;
				int direction2 = _directionList [dircetIndex].Value;

				if (CanMakeMatch (node, color, direction1, direction2)) {
					return true;
				}
			}
		}

		return false;
	}

	Node GetAdjNodeInRange (Node node, int direction)
	{
		if (node.adj[direction] != null && _currentRange.Contains(node.adj[direction].key)) {
			return node.adj[direction];
		}
		return null;
	}

	bool CanMakeMatch (Node node, ElementColor color, int direction1, int direction2) {
		Node adjNode1 = GetAdjNodeInRange (node, direction1);
		Node adjNode2 = GetAdjNodeInRange (node, direction2);
		// node is the cell that receives the color by a swap. In the first option, the far cell
		// beyond one neighbor is dyed to extend a line through node. The other neighbor is dyed
		// and swapped into node.
		if (adjNode1 != null && adjNode2 != null && adjNode1.CanFormColor(color) && adjNode2.CanFormColor(color)) {
			Node adjAdjNode1 = GetAdjNodeInRange (adjNode1, direction1);
			Node adjAdjNode2 = GetAdjNodeInRange (adjNode2, direction2);

			Node has2NodeReqNode = null;
			if (CheckColor (adjAdjNode1, direction1, color) && adjNode2.swapAble && !node.hasBorder [direction2])
				has2NodeReqNode = adjAdjNode1;
			else if (CheckColor (adjAdjNode2, direction2, color) && adjNode1.swapAble && !node.hasBorder [direction1])
				has2NodeReqNode = adjAdjNode2;

			// Pairs with an even sum differ by two, (0,2) or (1,3), so adjNode1 and adjNode2 flank
			// node in a line. In that case a third node at the right-angle index (d+1)%4 can be
			// dyed and swapped in instead.
			if ((direction1 + direction2) % 2 == 0) {
				//加入直角的第三个节点
				var index = (direction1 + 1) % 4;
				Node adjNode3 = GetAdjNodeInRange (node, index);
				if (has2NodeReqNode == null && adjNode3 != null && adjNode3.CanFormColor (color) && adjNode3.swapAble && !node.hasBorder [index])
					has2NodeReqNode = adjNode3;
				
				else {
					index = (direction2 + 1) % 4;
					adjNode3 = GetAdjNodeInRange (node, index);
					if (has2NodeReqNode == null && adjNode3 != null && adjNode3.CanFormColor (color) && adjNode3.swapAble && !node.hasBorder[index])
						has2NodeReqNode = adjNode3;
				}
			}

			if (has2NodeReqNode != null) {
				DyeThenMarkNode (adjNode1, color);
				DyeThenMarkNode (adjNode2, color);
				DyeThenMarkNode (has2NodeReqNode, color);
				return true;
			}
		}
		return false;
	}

	bool CheckColor(Node node, int direction, ElementColor color)
	{
		if (node == null || !node.CanFormColor (color)) {
			return false;
		}

		//不能与结合点的相邻节点为一个颜色
		if (node.adj [direction] != null && node.adj [direction].color == color) {
			return false;
		} 

		// 如果允许4方法 则四方向不能加入新颜色
		if (_checkFour) {
			// The walk turns by d1 twice, testing the cells at direction+d1 and then
			// direction+2·d1 mod 4. If both already hold the color, dyeing this node would
			// complete a same-colored square with the neighbor it extends, so the check fails.
			for (int d1 = 1; d1 <= 3; d1 += 2) {
				Node testNode = node;
				int testDirection = direction;
				for (int d = 0; d < 2; d++) {
					testDirection += d1;
					testDirection = testDirection % 4;
					testNode = testNode.adj [testDirection];
					if (testNode == null || testNode.color != color) {
						break;
					} else {
						if (d == 1)
							return false;
					}
				}
			}
		}

		return true;
	}

	void DyeThenMarkNode (Node node, ElementColor color)
	{
		// MarkNodeColor is called only when the color actually changes.
		ElementColor preColor = node.color;
		if (preColor != color) {
			node.color = color;
			_graph.MarkNodeColor (node);
		}
	}
}
}
