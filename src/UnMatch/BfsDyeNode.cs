/*
 * Assigns colors to the graph's uncolored matchable nodes one at a time, lowest Priority first, so
 * nodes with the fewest allowed colors are settled before their options shrink further. After each
 * node, SimpleGraph.MarkNodeColor bans its color on neighbors, which lowers their Priority, so the
 * queue is re-sorted every round.
 */
namespace UnMatch
{
	using UnityEngine;
	using System.Collections.Generic;
	using System.Linq;
	using System;

	public class BfsDyeNode
	{
		/// <summary>
		/// Every ElementColor value by index, used as the outcome list for RandomByWeight;
		/// _colorsCounter counts processed nodes per color index.
		/// </summary>
		ElementColor[]			_elementColorArray;
		List<int>				_colorsCounter;

		int						_noneColorCount = 0;

		public BfsDyeNode()
		{
			int enumLen        = Enum.GetNames(typeof(ElementColor)).Length;
			_elementColorArray = new ElementColor[enumLen];
			for (int i = 0; i < enumLen; ++i) {
				_elementColorArray[i] = (ElementColor)i;
			}

			_colorsCounter = new List<int>(enumLen);
			for (int i = 0; i < enumLen; ++i) {
				_colorsCounter.Add (0);
			}

			_noneColorCount = 0;
		}

		public void DoBfsDye (SimpleGraph graph)
		{
			List<Node>		waitingChangeQueue = new List<Node>();
			
			for (int row = 0; row < graph.nodes.GetLength(0); ++row) {
				for (int col = 0; col < graph.nodes.GetLength(1); ++col) {
					var node = graph.nodes[row, col];
					if (node == null) {
						continue;
					}
					// Nodes already colored or locked are queued too; they carry Priority -1, so
					// they come out first and ban their colors around them before any free node is
					// dyed.
					if (node.matchAble) {
						waitingChangeQueue.Add (graph.nodes [row, col]);
					}
				}
			}
			_noneColorCount = waitingChangeQueue.Count;

			// 按优先级进行上色
			while (waitingChangeQueue.Count > 0) {
				// 按照优先级从大到小排序
				waitingChangeQueue = waitingChangeQueue.OrderByDescending (n => n.Priority).ToList();

				// 优先级从大到小，取最小的先染，尽量先让它加入到消除中
				int index = waitingChangeQueue.Count -1;
				var node = waitingChangeQueue [index];
				waitingChangeQueue.RemoveAt (index);

				DyeThenMark (node, graph);
			}
		}

		void DyeThenMark(Node node, SimpleGraph graph)
		{
			if (node.color == ElementColor.None) {
				// 如果当前图已经很难消除了，就设置个可以消除的颜色
				if (_noneColorCount <= 3 && 3 > _colorsCounter.Max ()) {
					node.color = GetSpecificColorForMinMatch (node);
				} else {
					node.color = GetRandomColor (node);
					// Only on the random path, and only when the level has no confUnmatchColors
					// but has an ItemGeneratorManager, does the chosen color decide isMarked,
					// which ConvertGraphToGrid can turn into a MarkedJelly.
					if (LevelController.Current.level.confUnmatchColors == null && LevelController.Current.level.ItemGeneratorManager != null) {
						var availColors = LevelController.Current.level.ItemGeneratorManager.GetAvailableElementColorsWithMarkedJelly();
						// 随机Marked
						node.isMarked = availColors[node.color].RandomMarked();
					}
				}
			}

			_noneColorCount--;
			_colorsCounter[(int)node.color]++;
			graph.MarkNodeColor (node);
		}

		ElementColor GetSpecificColorForMinMatch(Node node)
		{
			// 曾经还有颜色没有使用，计算其中颜色最多的那个
			int count = 0;
			ElementColor color = ElementColor.None;
			if (node.Priority == 0) {
				MTDebug.LogError ("UnMatchHandler::GetSpecificColorForMinMatch: NoColorToDie:" + node.key);
			}
			for (int i = 0; i < _colorsCounter.Count; i++) {
				// Ties go to the higher index because of >=.
				if (node.DyeWeights [i] > 0 && _colorsCounter [i] >= count) {
					count = _colorsCounter [i];
					color = (ElementColor)i;
				}
			}
			return color;
		}

		public ElementColor GetRandomColor(Node node)
		{
			if (node.Priority == 0) {
				MTDebug.LogError ("UnMatchHandler::GetRandomColor: NoColorToDie:" + node.key);
			}
			return RandomByWeight (_elementColorArray, node.DyeWeights);
		}

		public static T RandomByWeight<T> (T[] enumerable, int[] weights)
		{
			int total = 0;
			T result = default(T);

			// Keeps each entry with chance weight over the running total, which makes the final
			// pick proportional to weight. Example: weights 2 then 1: the first is taken with
			// certainty, then replaced with chance 1/3.
			for (int index = 0; index < enumerable.Length; index++) {
				int weight = weights [index];

				int random = UnityEngine.Random.Range (0, total + weight);
				if (random >= total)
					result = enumerable [index];

				total += weight;
			}

			return result;
		}
	}
}
