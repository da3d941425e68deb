/*
 * Models the playfield as a grid of nodes linked to their up, right, down and left neighbors, each
 * node carrying per-color dye weights. An uncolored matchable node keeps its own copy of the
 * weights, and its Priority is the number of colors still allowed. A colored or unmatchable node
 * gets Priority -1 and counts as ColorLocked. MarkNodeColor takes a node whose color is final and,
 * through AffectColors, zeroes that color on neighbors where taking it would complete a line of
 * three or, with GameConfig.MATCH_FOURSQUARE, a 2x2 square.
 */
using System.Collections.Generic;
using QuabeRex.Utils;
using UnityEngine;

namespace UnMatch
{
    public class Node
    {
        /// <summary>
        /// Indexed 0 Up, 1 Right, 2 Down, 3 Left, as set by AddVertiEdge and AddHoriEdge; null
        /// where no neighbor is linked.
        /// </summary>
        public Node[] adj = new Node[4];
        public bool[] hasBorder = new bool[4]; //磨砂属性，存该node边界属于一些属性
        public GridPosition key;
        public ElementColor color;
        public bool isMarked;
        public bool swapAble;
        public bool matchAble;
        public int colorGroupId = -1;// -1 means none
        /// <summary>
        /// Set only for nodes that start uncolored and matchable; other nodes keep null, so
        /// ColorLocked must be checked before touching it.
        /// </summary>
        private int[] dyeWeights;
        private int _priority; //-1 染色完毕，不能染色
        public Node(int row, int col, int[] weights, ElementColor eColor,bool banMagicColor,bool canSwap, bool canMatch, int colorId = -1, ElementColor banColor = ElementColor.None, ElementColor banColor2 = ElementColor.None)
        {
            this.key = new GridPosition(row, col);
            this.color = eColor;
            this.swapAble = canSwap;
            this.matchAble = canMatch;
            this.colorGroupId = colorId;
            // Clones the shared weights so bans on one node leave the array every node was built
            // from unchanged. Bans run after UpdatePriority, and each ban recounts it.
            if (this.color == ElementColor.None && this.matchAble)
            {
                this.dyeWeights = (int[])weights.Clone();
                UpdatePriority();
                if (banMagicColor)
                {
                    this.BanColor(ElementColor.MagicMirror);
                }
                if (banColor != ElementColor.None)
                {
                    this.BanColor(banColor);
                }
                if (banColor2 != ElementColor.None)
                {
                    this.BanColor(banColor2);
                }
            }
            else
            {
                // Colored or unmatchable nodes start locked and never get weights.
                this._priority = -1;
            }
        }
        public int[] DyeWeights
        {
            get { return dyeWeights; }
            set { this.dyeWeights = value; }
        }
        public int Priority
        {
            get { return _priority; }
            set { this._priority = value; }
        }

        /// <summary>
        /// Needs non-null weights, which BanNodeColor ensures by skipping locked nodes.
        /// </summary>
        public void BanColor(ElementColor color)
        {
            this.DyeWeights[(int)color] = 0;
            UpdatePriority();
        }

        // 包含过两种固定颜色的收集物，处理成统一颜色以后就被强制锁死颜色了
        public bool ColorLocked
        {
            get
            {
                return this._priority < 0;
            }
        }
        // 计算这个节点可选颜色数目，作为下一步染色的优先级
        private void UpdatePriority()
        {
            // Example: weights [0,5,5,0,3] give Priority 3.
            this._priority = 0;
            for (int i = 0; i < this.DyeWeights.Length; i++)
            {
                this._priority += this.DyeWeights[i] > 0 ? 1 : 0;
            }
        }

        public override string ToString()
        {
            return string.Format("({0:00},{1},{2})", this.key, this.color, this._priority);
        }

        public string SimpleToString()
        {
            return "nnn";
        }

        // 相邻格子颜色相同
        public bool SameColor(Node node)
        {
            return node != null && node.color == this.color;
        }



        // 背负移除颜色
        public void ReverseColor(ElementColor color)
        {
            // Restores a color with weight 1 rather than its earlier weight.
            this.DyeWeights[(int)color] = 1;
            UpdatePriority();
        }

        // 这个节点是否可以形成 colors 中的某一种颜色
        public bool CanFormColor(ElementColor value)
        {
            // Short-circuits on a locked node, so its null weights are never read.
            return color == value || (!ColorLocked && DyeWeights[(int)value] > 0);
        }
    }
    public class SimpleGraph
    {
        // 二维网格描述地图
        public Node[,] nodes;
        public int[] colorPool;  // 颜色池

        public int maxRow;
        public int maxCol;

        public List<GridRange> disjointRanges;

        //=相邻节点间的 edge 数
        int edges;

        /// <summary>
        /// mR and mC are the row and column counts; nodes is assigned by the caller afterwards.
        /// </summary>
        public SimpleGraph(int mR, int mC, List<GridRange> ranges)
        {
            this.maxRow = mR;
            this.maxCol = mC;
            this.disjointRanges = ranges;
            string str = "SimpleGraph disjointRanges:";
            for (int i = 0; i < disjointRanges.Count; i++)
            {
                str += disjointRanges[i];
            }
        }


        public string PrintColorPool()
        {
            string ret = string.Empty;
            for (int i = 0; i < colorPool.Length; i++)
            {
                ret += (ElementColor)i + ":" + colorPool[i] + " ";
            }
            return ret;
        }
        public void Print(string str,bool beSimple = false)
        {
            for (int i = this.maxRow - 1; i >= 0; i--)
            {

                str += "\n";
                for (int j = 0; j < this.maxCol; j++)
                {
                    if (this.nodes[i, j] == null)
                    {
                        str += "{  }";
                    }
                    else
                    {
                        if (beSimple)
                        {
                            str += nodes[i, j].SimpleToString();
                        }
                        else
                        {
                            str += nodes[i, j].ToString();
                        }

                        str += " ";
                    }
                }
            }
            str = str + "\nEdges:" + edges;
            str += "\n";
            
            if (beSimple)
            {
                str = str +"\n"+ this.PrintColorPool() + "\n";
            }

        }

        // 建立两个相邻节点之间的边
        public void AddHoriEdge(Node left, Node right)
        {
            // Right is index 1 and left is 3 on both ends, so the link is symmetric; each call
            // counts one edge.
            left.adj[1] = right; // node.right = that
            right.adj[3] = left; // that.left = node
            this.edges += 1;
        }
        public void AddVertiEdge(Node up, Node down)
        {
            // The up node points down through index 2 and the down node points up through index 0.
            up.adj[2] = down; // node.down = that
            down.adj[0] = up;  // that.up = node
            this.edges += 1;
        }

        // 每个节点标记好了起码有两个颜色的后选，同 CC 配色方案里面的「标记节点相邻颜色」：根据完成度（完成度高者优先）依次遍历已经标记好的节点，
        // 将已经标记好的颜色反噬给相邻节点打上防备，相当于一轮确定颜色后全局修复
        public void MarkNodeColor(Node node)
        {
            for (int direc = 0; direc < 4; direc++)
            {
                AffectColors(node, direc, GameConfig.MATCH_FOURSQUARE);
            }
        }

        private void BanNodeColor(Node node, ElementColor color)
        {
            // Missing neighbors and locked nodes are left alone.
            if (node != null && !node.ColorLocked)
            {
                node.BanColor(color);
            }
        }

        // 根据检查到的相同颜色条件禁止相邻节点的颜色
        // 条件是具体情况具体分析得来的
        private void AffectColors(Node node, int direction, bool checkFour)
        {
            var target = node.adj[direction];
            if (target == null)
            {

                return;
            }
            // Opposite direction: odd 1 and 3 map through 4-d to 3 and 1, even 0 and 2 map through
            // 2-d to 2 and 0.
            int antiDire = (direction & 1) == 1 ? 4 - direction : 2 - direction;
            // When target shares node's color, the cell past target and the cell behind node both
            // lose that color, since either would extend the pair to three in a line.
            var nodeColor = node.color;
            // xoox
            // -xxx
            // -oox
            if (target.color == nodeColor)
            {

                // 对角 x
                BanNodeColor(target.adj[direction], nodeColor);
                // 反方向 o
                BanNodeColor(node.adj[antiDire], nodeColor);
                //true四个相邻才避免对角线，false三个相邻就避免对角
                if (checkFour)
                {
                    //缩成int加速
                    int dirm1 = direction - 1 > -1 ? direction - 1 : 3;
                    // dirm1 and dirp1 are the two directions perpendicular to direction, one index
                    // back and one forward with wrap; for direction 1 (Right) they are 0 (Up) and
                    // 2 (Down).
                    int dirp1 = direction + 1 < 4 ? direction + 1 : 0;
                    // If target's perpendicular neighbor already matches, node's neighbor on the
                    // same side would close a 2x2 square and loses the color; dirp1 is tried
                    // before dirm1 and only one of them is banned.
                    if (node.SameColor(target.adj[dirp1]))
                    {
                        BanNodeColor(node.adj[dirp1], nodeColor);
                    }
                    else if (node.SameColor(target.adj[dirm1]))
                    {
                        BanNodeColor(node.adj[dirm1], nodeColor);
                    }

                    // node.向反方向有没有相邻的
                    if (node.SameColor(node.adj[dirp1]))
                    {
                        // Mirror case: node's dirp1 neighbor matches, so target's dirp1 neighbor
                        // is the square's last corner.
                        BanNodeColor(target.adj[dirp1], nodeColor);

                    }
                }
            }

            // xoox
            // oxxx
            // -xxx
            // 直行
            else if (target.adj[direction] != null && target.adj[direction].color == nodeColor)
            {

                // Target differs but the cell two steps away has node's color, so target taking it
                // would fill the gap of a three-line.
                BanNodeColor(target, nodeColor);
            }
        }



    }
}
