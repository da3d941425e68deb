/*
 * Recolors the matchable elements of a GridModel. UnmatchAll copies the grid into a SimpleGraph,
 * fixes colors for monster-jelly color groups, lets BfsDyeNode color the remaining uncolored
 * matchable nodes, optionally runs ForceSwapPair.TryMakeThreeMatch, and writes colors back to
 * non-bomb elements. Group colors come first; locking their nodes with Priority -1 makes the dyer
 * keep those colors and ban them around the nodes. The returned allocation maps group id to color
 * index and can be passed into a later call so groups keep colors still in the pool. Graph indices
 * are grid coordinates minus grid.range.minRow and minCol.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
namespace UnMatch
{
    public class UnMatchHandler
    {
        /// <summary>
        /// Replaced on every UnmatchAll call; the private helpers read this field, so
        /// CreateGraphFromGridModel must run before them.
        /// </summary>
        public SimpleGraph graph;
        public UnMatchHandler() { }

        /// <summary>
        /// colorAllocationDict may be null; a new dictionary is then created and returned.
        /// </summary>
        public Dictionary<int, int> UnmatchAll(GridModel grid, bool needMatch=true, Dictionary<int, int> colorAllocationDict = null)
        {
            graph = CreateGraphFromGridModel(grid);
            colorAllocationDict = SimpleDye_R_Element(colorAllocationDict, grid);
            BfsDyeNode dyer = new BfsDyeNode();
            dyer.DoBfsDye(graph);
            if (needMatch)
            {
                // ForceSwapPair works on the same graph, so its changes are written back by
                // ConvertGraphToGrid.
                ForceSwapPair swaper = new ForceSwapPair(graph);
                swaper.TryMakeThreeMatch();
            }
            ConvertGraphToGrid(grid, graph);
            return colorAllocationDict;
        }


        /// <summary>
        /// 小怪，share海，草人：R及玩家拼接成組，染色的时候不能取其初始颜色，如果目标染色变了，那么patch也需要变化
        /// </summary>
        private Dictionary<int, int> SimpleDye_R_Element(Dictionary<int, int> colorAllocationDict, GridModel grid)
        {
            // Color indices still free for groups; GetAllUsedColorTypes is called again later to
            // refill it.
            var remainColorPool = Engine.GetAllUsedColorTypes();
            List<int> unusedGroup = new List<int>();
            // Collects each distinct colorGroupId found on a node once.
            for (int i = 0; i < graph.nodes.GetLength(0); i++)　//row
            {
                for (int j = 0; j < graph.nodes.GetLength(1); j++) //col
                {
                    var node = graph.nodes[i, j];
                    if (node != null && node.colorGroupId >= 0)
                    {
                        //只有非染色的r系元素和妖萌组的patch才会有colorGroupId
                        if (!unusedGroup.Contains(node.colorGroupId))
                        {
                            unusedGroup.Add(node.colorGroupId);
                        }
                    }
                }
            }

            //优先显示格子上的颜色方块
            if (colorAllocationDict == null)
            {
                colorAllocationDict = new Dictionary<int, int>();
            }
            else
            {
                // An earlier allocation is kept only while its color is still in the pool; that
                // color then leaves the pool and the group needs no new pick. Other entries stay
                // in the dictionary, but their group remains in unusedGroup and is overwritten
                // below. Example: pool [0,1,2], earlier {5:1, 7:9}, groups 5, 7, 8: group 5 keeps
                // 1, the pool becomes [0,2], and groups 7 and 8 get new picks.
                foreach (var kv in colorAllocationDict)
                {
                    var groupId = kv.Key;
                    var allocatedColorIndex = kv.Value;
                    if (remainColorPool.Contains(allocatedColorIndex))
                    {
                        remainColorPool.Remove(allocatedColorIndex);
                        unusedGroup.Remove(groupId);
                    }
                }
            }
            for (int i = 0; i < unusedGroup.Count; i++)
            {
                // Candidates are the pool minus the target colors of pillow bags under any of the
                // group's nodes.
                var rColorElements = Get_R_Element_RandomColors(unusedGroup[i], grid, remainColorPool);
                int rColorLength = rColorElements.Count;
                if (rColorLength <= 0)
                {
                    // This group is skipped. The write-back loop below then leaves its nodes
                    // unassigned for the BFS dyer.
                    MTDebug.LogError("R系元素，可以随机颜色为0");
                    continue;
                }

                int randomIndex = UnityEngine.Random.Range(0, rColorLength);
                colorAllocationDict[unusedGroup[i]] = rColorElements[randomIndex];
                // Each pick leaves the pool, so groups differ in color until it is empty; it is
                // then refilled, and colors may repeat from there on.
                remainColorPool.Remove(rColorElements[randomIndex]);
                if (remainColorPool.Count == 0)
                {
                    remainColorPool = Engine.GetAllUsedColorTypes();
                }
            }
            for (int i = 0; i < graph.nodes.GetLength(0); i++)　//row
            {
                for (int j = 0; j < graph.nodes.GetLength(1); j++) //col
                {
                    var node = graph.nodes[i, j];
                    int allocatedColor;
                    if (node != null)
                    {
                        // Nodes of allocated groups get the color and Priority -1, making them
                        // ColorLocked so the dyer and neighbor bans leave them as they are.
                        if (node.colorGroupId >= 0 && colorAllocationDict.TryGetValue(node.colorGroupId, out allocatedColor))
                        {
                            node.color = (ElementColor)allocatedColor;
                            node.Priority = -1;
                        }

                    }
                }
            }
            return colorAllocationDict;
        }

        private List<int> Get_R_Element_RandomColors(int groupId, GridModel grid, List<int> colorGridUsed)
        {
            // Works on a copy so colorGridUsed itself is not changed.
            List<int> remainColors = new List<int>(colorGridUsed.ToArray());
            var gridRange = grid.range;
            int rRowOffset = gridRange.minRow;
            int colOffset = gridRange.minCol;
            int maxRow = gridRange.maxRow;
            int maxCol = gridRange.maxCol;
            for (int i = 0; i < graph.nodes.GetLength(0); i++)　//row
            {
                for (int j = 0; j < graph.nodes.GetLength(1); j++) //col
                {
                    var node = graph.nodes[i, j];
                    if (node != null && node.colorGroupId == groupId)
                    {
                        // Graph indices are shifted back by the range minimums to query the grid.
                        var belowPillow = grid.GetBelowPillowBag(i + rRowOffset, j + colOffset);
                        if (belowPillow != null)
                        {
                            if (belowPillow.targetColor != ElementColor.None)
                            {
                                remainColors.Remove((int)belowPillow.targetColor);
                            }
                            if (belowPillow.targetColor2 != ElementColor.None)
                            {
                                remainColors.Remove((int)belowPillow.targetColor2);
                            }
                        }
                    }
                }
            }

            return remainColors;
        }

        /// <summary>
        /// In scroll camera mode, only the range of the camera target indexed by the absolute value
        /// of the last cameraSequenceLevelBegin entry is returned; otherwise the ranges of all
        /// camera targets are.
        /// </summary>
        private List<GridRange> GetRangesThatNeedToMakeMatch(GridModel grid)
        {
            var ranges = new List<GridRange>();

            bool isTempCameraMode = grid.cameraInfo.IsScrollType;
            if (isTempCameraMode)
            {
                var lastIndex = grid.cameraSequenceLevelBegin[grid.cameraSequenceLevelBegin.Length - 1];
                ranges.Add(grid.cameraTargets[UnityEngine.Mathf.Abs(lastIndex)].cellRangeBelongToThisPoint);
            }
            else
            {
                var iter = grid.cameraTargets.GetEnumerator();
                while (iter.MoveNext())
                {
                    ranges.Add(iter.Current.Value.cellRangeBelongToThisPoint);
                }
            }

            return ranges;
        }

        private SimpleGraph CreateGraphFromGridModel(GridModel grid)
        {

            var gridRange = grid.range;
            int rOffset = gridRange.minRow;
            int cOffset = gridRange.minCol;

            // maxRow and maxCol are inclusive, so the graph has maxRow - minRow + 1 rows; minRow 2
            // and maxRow 9 give 8.
            var rows = gridRange.maxRow;
            var cols = gridRange.maxCol;

            List<GridRange> ranges = new List<GridRange>();
            ranges.Add(gridRange);

            var graph = new SimpleGraph(rows - rOffset + 1, cols - cOffset + 1, ranges);
            graph.nodes = new Node[rows - rOffset + 1, cols - cOffset + 1];

            // Shared by all nodes; Node clones it before banning colors.
            var defaultWeights = Engine.GetDefaultColorWeights();

            var direcs = new Direction[]{
                Direction.Up, //EdgeIdx:0
                Direction.Right, //EdgeIdx:1
                Direction.Down, //EdgeIdx:2
                Direction.Left //EdgeIdx:3
            };

            for (int i = rOffset; i <= rows; i++)
            {
                for (int j = cOffset; j <= cols; j++)
                {
                    var cell = grid.GetCellAt(i, j);
                    if (cell == null || !cell.available || !cell.HasElement())
                    {
                        continue;
                    }
                    bool canSwap = cell.swapable;
                    bool canMatch = cell.element.isElimByMatch;
                    // Cells under a plank cannot match unless the round's shuffle type includes
                    // them.
                    if (cell.HasPlank && Engine.Instance.round.shuffleType != ShuffleType.ContainCellsUnderPlanks)
                    {
                        canMatch = false;
                    }
                    // A cell that can neither swap nor match gets no node, which also leaves its
                    // neighbors unlinked through it.
                    if (!canSwap && !canMatch)
                    {
                        continue;
                    }


                    int rowIdx = i - rOffset;
                    int colIdx = j - cOffset;
                    int colorGroupId = -1;

                    // Only monster jellies join a color group.
                    if (cell.element.type == ElementType.Jelly && cell.element.subType == (int)JellySubType.Monster)
                    {
                        colorGroupId = cell.element.colorGroupId;
                    }

                    var leftBelowPillow = grid.GetBelowPillowBag(i, j);

                    if (leftBelowPillow == null)
                    {
                        // banMagicColor is true for every non-jelly element, removing MagicMirror
                        // from its choices; a pillow bag's target colors are banned too. These
                        // bans apply only to nodes that start uncolored and matchable.
                        graph.nodes[rowIdx, colIdx] = new Node(rowIdx, colIdx, defaultWeights, cell.element.color, cell.element.type != ElementType.Jelly, canSwap, canMatch, colorGroupId);
                    }
                    else
                    {
                        graph.nodes[rowIdx, colIdx] = new Node(rowIdx, colIdx, defaultWeights, cell.element.color, cell.element.type != ElementType.Jelly, canSwap, canMatch, colorGroupId, leftBelowPillow.targetColor, leftBelowPillow.targetColor2);
                    }
                    for (int k = 0; k < 4; k++)
                    {
                        // Border lookups use grid coordinates.
                        var border = grid.GetBorder(i, j, direcs[k]);
                        graph.nodes[rowIdx, colIdx].hasBorder[k] = border != null;
                    }
                    // Rows and columns are scanned upward, so the nodes one row lower and one
                    // column left already exist when the current node is linked. The current node
                    // is passed as up, so a higher row index counts as up. Links are made
                    // regardless of hasBorder.
                    if (rowIdx > 0 && graph.nodes[rowIdx - 1, colIdx] != null)
                    {
                        graph.AddVertiEdge(graph.nodes[rowIdx, colIdx], graph.nodes[rowIdx - 1, colIdx]);
                    }
                    if (colIdx > 0 && graph.nodes[rowIdx, colIdx - 1] != null)
                    {
                        graph.AddHoriEdge(graph.nodes[rowIdx, colIdx - 1], graph.nodes[rowIdx, colIdx]);
                    }
                }
            }

            return graph;
        }

        private void ConvertGraphToGrid(GridModel grid, SimpleGraph graph)
        {

            var gridRange = grid.range;
            int rOffset = gridRange.minRow;
            int cOffset = gridRange.minCol;

            for (int i = 0; i < graph.nodes.GetLength(0); i++)
            {
                for (int j = 0; j < graph.nodes.GetLength(1); j++)
                {
                    if (graph.nodes[i, j] == null)
                    {
                        continue;
                    }

                    // Grid coordinates are recovered by adding the range minimums back.
                    var rShiftIndex = i + rOffset;
                    var cShiftIndex = j + cOffset;
                    var elem = grid.cells[rShiftIndex][cShiftIndex].element;
                    // Bomb elements keep their color.
                    if (!elem.isBomb)
                    {
                        // Checked before the color is overwritten: an uncolored, ungrouped jelly
                        // that the dyer marked becomes a MarkedJelly.
                        if (elem.isJelly && elem.color == ElementColor.None
                            && graph.nodes[i, j].colorGroupId == -1 && graph.nodes[i, j].isMarked
                            )
                        {
                            elem.type = ElementType.MarkedJelly;
                        }
                        elem.color = graph.nodes[i, j].color;
                    }
                }
            }
        }

    }
}
