using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using QuabeRex.Utils;

#if UNITY_EDITOR
using UnityEditor;
#endif
namespace EditorTool
{
    public class RoadManager
    {
        public static RoadManager instance = new RoadManager();

        public struct AroundInfo
        {
            public readonly RoadNodeModel.NextRoadNodeDirection type;
            public readonly EditorRoadNodeConfig node;
            public AroundInfo(RoadNodeModel.NextRoadNodeDirection type, EditorRoadNodeConfig node)
            {
                this.type = type;
                this.node = node;
            }
        }

        Dictionary<GridPosition, EditorRoadNodeConfig> roads =
            new Dictionary<GridPosition, EditorRoadNodeConfig>();

        List<EditorRoadNodeConfig> checkedNodes = new List<EditorRoadNodeConfig>();

        public RoadManager()
        {
        }

        public void Add(GridPosition pos, EditorRoadNodeConfig node)
        {
            if (roads.ContainsKey(pos))
                roads[pos] = node;
            else
                roads.Add(pos, node);
        }
        public void Remove(GridPosition pos, EditorRoadNodeConfig node)
        {
            roads.Remove(pos);
        }

        public EditorRoadNodeConfig GetLeft(GridPosition pos)
        {
            if (roads.ContainsKey(new GridPosition(pos.row, pos.col - 1)))
                return roads[new GridPosition(pos.row, pos.col - 1)];
            return null;
        }
        public EditorRoadNodeConfig GetRight(GridPosition pos)
        {
            if (roads.ContainsKey(new GridPosition(pos.row, pos.col + 1)))
                return roads[new GridPosition(pos.row, pos.col + 1)];
            return null;
        }
        public EditorRoadNodeConfig GetUp(GridPosition pos)
        {
            if (roads.ContainsKey(new GridPosition(pos.row + 1, pos.col)))
                return roads[new GridPosition(pos.row + 1, pos.col)];
            return null;
        }
        public EditorRoadNodeConfig GetDown(GridPosition pos)
        {
            if (roads.ContainsKey(new GridPosition(pos.row - 1, pos.col)))
                return roads[new GridPosition(pos.row - 1, pos.col)];
            return null;
        }
        public List<AroundInfo> GetArount(GridPosition pos)
        {
            List<AroundInfo> list = new List<AroundInfo>(4);

            EditorRoadNodeConfig left = GetLeft(pos);
            EditorRoadNodeConfig up = GetUp(pos);
            EditorRoadNodeConfig right = GetRight(pos);
            EditorRoadNodeConfig down = GetDown(pos);

            if (left != null && !checkedNodes.Contains(left))
                list.Add(new AroundInfo(RoadNodeModel.NextRoadNodeDirection.Left, left));
            
            if (up != null && !checkedNodes.Contains(up))
                list.Add(new AroundInfo(RoadNodeModel.NextRoadNodeDirection.Up, up));
            
            if (right != null && !checkedNodes.Contains(right))
                list.Add(new AroundInfo(RoadNodeModel.NextRoadNodeDirection.Right, right));
            
            if (down != null && !checkedNodes.Contains(down))
                list.Add(new AroundInfo(RoadNodeModel.NextRoadNodeDirection.Down, down));
            return list;
        }

        public List<AroundInfo> GetArountAll(GridPosition pos)
        {
            List<AroundInfo> list = new List<AroundInfo>(4);

            EditorRoadNodeConfig left = GetLeft(pos);
            EditorRoadNodeConfig up = GetUp(pos);
            EditorRoadNodeConfig right = GetRight(pos);
            EditorRoadNodeConfig down = GetDown(pos);

            if (left != null)
                list.Add(new AroundInfo(RoadNodeModel.NextRoadNodeDirection.Left, left));

            if (up != null)
                list.Add(new AroundInfo(RoadNodeModel.NextRoadNodeDirection.Up, up));

            if (right != null)
                list.Add(new AroundInfo(RoadNodeModel.NextRoadNodeDirection.Right, right));

            if (down != null)
                list.Add(new AroundInfo(RoadNodeModel.NextRoadNodeDirection.Down, down));
            return list;
        }

        private void RefreshRoads()
        {
            roads.Clear();
            EditorRoadNodeConfig[] roadNodes = GameObject.FindObjectsOfType<EditorRoadNodeConfig>();
            foreach (EditorRoadNodeConfig node in roadNodes)
            {
                if (roads.ContainsKey(node.pos))
                    continue;
                node.configError = false;
                roads.Add(node.pos, node);
            }
        }

        public void Refresh()
        {
            RefreshRoads();
            Dictionary<GridPosition, EditorRoadNodeConfig>.ValueCollection roadsCollection = roads.Values;
            List<EditorRoadNodeConfig> roadsCopy = new List<EditorRoadNodeConfig>(roadsCollection.Count);
            foreach (EditorRoadNodeConfig node in roadsCollection)
            {
                roadsCopy.Add(node);
            }
            checkedNodes.Clear();

            foreach (EditorRoadNodeConfig node in roadsCopy)
            {
                if (node.roadNodeType == RoadNodeModel.RoadNodeType.Head)
                {
                    CheckNode(node);
                }
            }
            foreach (EditorRoadNodeConfig node in roadsCopy)
            {
                if (node.roadNodeType == RoadNodeModel.RoadNodeType.Destination)
                {
                    CheckNode(node);
                }
            }
            foreach (EditorRoadNodeConfig node in roadsCopy)
            {
                if (node.roadNodeType == RoadNodeModel.RoadNodeType.CheckPointHead)
                {
                    CheckNode(node);
                }
            }
            foreach (EditorRoadNodeConfig node in roadsCopy)
            {
                if (node.roadNodeType == RoadNodeModel.RoadNodeType.CheckPointTail)
                {
                    CheckNode(node);
                }
            }
            foreach (EditorRoadNodeConfig node in roadsCopy)
            {
                if (node.roadNodeType == RoadNodeModel.RoadNodeType.Normal
                    && node.IsForceExit() && node.IsForceEntry())
                {
                    CheckNode(node);
                }
            }
            foreach (EditorRoadNodeConfig node in roadsCopy)
            {
                if (node.roadNodeType == RoadNodeModel.RoadNodeType.Normal
                    && (node.IsForceExit() || node.IsForceEntry()))
                {
                    CheckNode(node);
                }
            }

            foreach (EditorRoadNodeConfig node in roadsCopy)
            {
                node.cellView.RefreshRoad();
            }
        }

        private void CheckNode(EditorRoadNodeConfig node, bool isReverse = false)
        {
            if (checkedNodes.Contains(node))
                return;
            checkedNodes.Add(node);
            List<AroundInfo> aroundRoads = GetArount(node.pos);
            switch (node.roadNodeType)
            {
                case RoadNodeModel.RoadNodeType.CheckPointHead:
                    CheckCheckPointHead(node, aroundRoads);
                    break;
                case RoadNodeModel.RoadNodeType.CheckPointTail:
                    node.cellconfig.SetCellRoadCheckPointTail();
                    CheckCheckPointTail(node, aroundRoads);
                    break;
                case RoadNodeModel.RoadNodeType.Destination:
                    node.cellconfig.SetCellRoadDes();
                    CheckDes(node, aroundRoads);
                    break;
                case RoadNodeModel.RoadNodeType.Head:
                    node.cellconfig.SetCellRoadHead();
                    CheckHead(node, aroundRoads);
                    break;
                case RoadNodeModel.RoadNodeType.Normal:
                    if (!isReverse)
                        CheckNormal(node, aroundRoads);
                    else
                        CheckNormalReverse(node, aroundRoads);
                    break;
            }
        }

        private RoadNodeModel.NextRoadNodeDirection ReverseDirection(RoadNodeModel.NextRoadNodeDirection direction)
        {
            switch (direction)
            {
                case RoadNodeModel.NextRoadNodeDirection.Down:
                    return RoadNodeModel.NextRoadNodeDirection.Up;
                case RoadNodeModel.NextRoadNodeDirection.Up:
                    return RoadNodeModel.NextRoadNodeDirection.Down;
                case RoadNodeModel.NextRoadNodeDirection.Left:
                    return RoadNodeModel.NextRoadNodeDirection.Right;
                case RoadNodeModel.NextRoadNodeDirection.Right:
                    return RoadNodeModel.NextRoadNodeDirection.Left;
            }
            return RoadNodeModel.NextRoadNodeDirection.None;
        }
        private void CheckHead(EditorRoadNodeConfig node, List<AroundInfo> aroundNodes)
        {
            int count = aroundNodes.Count;
            node.entrySide = RoadNodeModel.NextRoadNodeDirection.None;
            node.forceEntry = false;
            CheckNormal(node, aroundNodes);
        }
        private void CheckDes(EditorRoadNodeConfig node, List<AroundInfo> aroundNodes)
        {
            int count = aroundNodes.Count;
            node.exitSide = RoadNodeModel.NextRoadNodeDirection.None;
            node.forceExit = false;
            CheckNormalReverse(node, aroundNodes);
        }

        private void CheckCheckPointHead(EditorRoadNodeConfig node, List<AroundInfo> aroundNodes)
        {
            CheckHead(node, aroundNodes);
        }
        private void CheckCheckPointTail(EditorRoadNodeConfig node, List<AroundInfo> aroundNodes)
        {
            CheckDes(node, aroundNodes);
        }

        private void CheckNormal(EditorRoadNodeConfig node, List<AroundInfo> aroundNodes)
        {
            switch (aroundNodes.Count)
            {
                case 0:
                    break;
                case 1:
                    {
                        AroundInfo aroundInfo = aroundNodes[0];
                        if (node.IsForceExit())
                        {
                            if (node.exitSide == aroundInfo.type && !aroundInfo.node.IsForceEntry())
                            {
                                aroundInfo.node.entrySide = ReverseDirection(node.exitSide);
                                CheckNode(aroundInfo.node);
                            }
                        }
                        else
                        {
                            if (!aroundInfo.node.IsForceEntry())
                            {
                                node.exitSide = aroundInfo.type;
                                aroundInfo.node.entrySide = ReverseDirection(node.exitSide);
                                CheckNode(aroundInfo.node);
                            }
                        }
                    }
                    break;
                case 2:
                    {
                        AroundInfo aroundInfo0 = aroundNodes[0];
                        AroundInfo aroundInfo1 = aroundNodes[1];
                        if (aroundInfo0.type == node.exitSide)
                        {
                            if (!aroundInfo0.node.IsForceEntry())
                            {
                                aroundInfo0.node.entrySide = ReverseDirection(node.exitSide);
                                CheckNode(aroundInfo0.node);
                            }
                        }
                        else if (aroundInfo1.type == node.exitSide)
                        {
                            if (!aroundInfo1.node.IsForceEntry())
                            {
                                aroundInfo1.node.entrySide = ReverseDirection(node.exitSide);
                                CheckNode(aroundInfo1.node);
                            }
                        }
                    }
                    break;
                case 3:
                    {
                        AroundInfo aroundInfo0 = aroundNodes[0];
                        AroundInfo aroundInfo1 = aroundNodes[1];
                        AroundInfo aroundInfo2 = aroundNodes[2];
                        if (aroundInfo0.type == node.exitSide)
                        {
                            if (!aroundInfo0.node.IsForceEntry())
                            {
                                aroundInfo0.node.entrySide = ReverseDirection(node.exitSide);
                                CheckNode(aroundInfo0.node);
                            }
                        }
                        else if (aroundInfo1.type == node.exitSide)
                        {
                            if (!aroundInfo1.node.IsForceEntry())
                            {
                                aroundInfo1.node.entrySide = ReverseDirection(node.exitSide);
                                CheckNode(aroundInfo1.node);
                            }
                        }
                        else if (aroundInfo2.type == node.exitSide)
                        {
                            if (!aroundInfo2.node.IsForceEntry())
                            {
                                aroundInfo2.node.entrySide = ReverseDirection(node.exitSide);
                                CheckNode(aroundInfo2.node);
                            }
                        }
                    }
                    break;
            }
        }

        private void CheckNormalReverse(EditorRoadNodeConfig node, List<AroundInfo> aroundNodes)
        {
            switch (aroundNodes.Count)
            {
                case 0:
                    break;
                case 1:
                    {
                        AroundInfo aroundInfo = aroundNodes[0];
                        if (node.IsForceEntry())
                        {
                            if (node.entrySide == aroundInfo.type && !aroundInfo.node.IsForceExit())
                            {
                                aroundInfo.node.exitSide = ReverseDirection(node.entrySide);
                                CheckNode(aroundInfo.node, true);
                            }
                        }
                        else
                        {
                            if (!aroundInfo.node.IsForceExit())
                            {
                                node.entrySide = aroundInfo.type;
                                aroundInfo.node.exitSide = ReverseDirection(node.entrySide);
                                CheckNode(aroundInfo.node, true);
                            }
                        }
                    }
                    break;
                case 2:
                    {
                        AroundInfo aroundInfo0 = aroundNodes[0];
                        AroundInfo aroundInfo1 = aroundNodes[1];
                        if (aroundInfo0.type == node.entrySide)
                        {
                            if (!aroundInfo0.node.IsForceExit())
                            {
                                aroundInfo0.node.exitSide = ReverseDirection(node.entrySide);
                                CheckNode(aroundInfo0.node, true);
                            }
                        }
                        else if (aroundInfo1.type == node.entrySide)
                        {
                            if (!aroundInfo1.node.IsForceExit())
                            {
                                aroundInfo1.node.exitSide = ReverseDirection(node.entrySide);
                                CheckNode(aroundInfo1.node, true);
                            }
                        }
                    }
                    break;
                case 3:
                    {
                        AroundInfo aroundInfo0 = aroundNodes[0];
                        AroundInfo aroundInfo1 = aroundNodes[1];
                        AroundInfo aroundInfo2 = aroundNodes[2];
                        if (aroundInfo0.type == node.entrySide)
                        {
                            if (!aroundInfo0.node.IsForceExit())
                            {
                                aroundInfo0.node.exitSide = ReverseDirection(node.entrySide);
                                CheckNode(aroundInfo0.node, true);
                            }
                        }
                        else if (aroundInfo1.type == node.entrySide)
                        {
                            if (!aroundInfo1.node.IsForceExit())
                            {
                                aroundInfo1.node.exitSide = ReverseDirection(node.entrySide);
                                CheckNode(aroundInfo1.node, true);
                            }
                        }
                        else if (aroundInfo2.type == node.entrySide)
                        {
                            if (!aroundInfo2.node.IsForceExit())
                            {
                                aroundInfo2.node.exitSide = ReverseDirection(node.entrySide);
                                CheckNode(aroundInfo2.node, true);
                            }
                        }
                    }
                    break;
            }
        }
    }
    
    [ExecuteInEditMode]
    public class EditorStartPropView : MonoBehaviour
    {
        public Transform Element;
        public StartPropType type;

        private const int EDITOR_LOCK = (1 << 4);

        public void FreshView()
        {
            if (type != StartPropType.NONE)
            {
                removeObject(Element);
                string url = type.ToString();
                String resPath = "StartProps/";
                url = resPath + url;
                addObject(Element, url);
            }
            else
            {
                removeObject(Element);
            }

        }

        private GameObject addObject(Transform parent, string url)
        {
            return null;
        }

        private void removeObject(Transform remove)
        {
            if (remove)
            {
                Image image = remove.GetComponent<Image>();
                image.sprite = null;
                image.color = new Color(0f, 0f, 0.3f, 0.3f);
            }
        }

        void Update()
        {
            propertyChanged();
        }

        public void propertyChanged()
        {
            if (!isSelected())
                return;
            FreshView();
        }

        private bool isSelected()
        {
            return false;
        }
    }
    public class EditorTargetController : MonoBehaviour
    {
        public GameObject[] cellViewHolders;
        public EditorCellView cellViewPerfab;
        
        [SerializeField] List<InputField> starInputs;
        [SerializeField] InputField movesInput;
        [SerializeField] List<InputField> targetInputs;

        List<EditorCellView> cellViews = new List<EditorCellView>();

        public void ParseConfig(Dictionary<string, MTJSONObject> config)
        {
            for(int i = 0; i < starInputs.Count; i++)
            {
                starInputs[i].text = string.Empty;
            }
            
            movesInput.text = string.Empty;

            cellViews.Clear();
            float[] zOffsets = new float[] { -4.39f, -5.74f, -6.58f, -5.57f };
            for(int i = 0; i < targetInputs.Count; i++)
            {
                targetInputs[i].text = string.Empty;
                for (int j = cellViewHolders[i].transform.childCount - 1 ; j >= 0; j--)
                {
                    DestroyImmediate(cellViewHolders[i].transform.GetChild(j).gameObject);
                }
                EditorCellView cell = Instantiate(cellViewPerfab);
                
                cell.GetComponent<EditorCellConfig>().enable = true;
                
                cell.transform.SetParent(cellViewHolders[i].transform, false);
                cell.transform.localPosition = new Vector3(50f, 50f, zOffsets[i]);
                cell.transform.localScale = new Vector3(100f, 100f, 1f);
                cellViews.Add(cell);
            }

            if (config == null)
                return;

            List<int> stars = new List<int>();
            if (config.ContainsKey("starScores"))
            {
                List<MTJSONObject> starScores = config["starScores"].list;
                stars = new List<int>(starScores.Count);
                for (int j = 0; j < starScores.Count; j++)
                {
                    stars.Add(starScores[j].i);
                }
            }
            for (int i = 0; i < stars.Count; i++)
            {
                starInputs[i].text = stars[i] + "";
            }

            int moves = 0;
            if (config.ContainsKey("moves"))
                moves = config["moves"].i;
            movesInput.text = moves + "";

            if (config.ContainsKey("targets"))
            {
                List<MTJSONObject> targets = config["targets"].list;
                for (int i = 0; i < targets.Count; i++)
                {
                    Dictionary<string, MTJSONObject> target = targets[i].dict;

                    EditorCellConfig cellConfig = cellViews[i].GetComponent<EditorCellConfig>();
                    if (cellConfig != null)
                    {
                        cellConfig.Parse(target);
                        cellConfig.ParseTargetCollection(target);
                        cellViews[i].FreshView();
                    }

                    if (target.ContainsKey("weight"))
                        targetInputs[i].text = target["weight"].ToString();
                }
            }

        }
        
        public MTJSONObject GetJSONData()
		{
            MTJSONObject config = MTJSONObject.CreateDict();
            
            MTJSONObject stars = MTJSONObject.CreateList();
            config.Add("starScores", stars);

            for (int i = 0; i < starInputs.Count; i++)
            {
                stars.Add(StringUtil.TryParseString(starInputs[i].text, 0));
            }

            config.Add("moves", StringUtil.TryParseString(movesInput.text, 0));

            MTJSONObject targets = MTJSONObject.CreateList();
            config.Add("targets", targets);

            for (int i = 0; i < targetInputs.Count; i++)
            {
                EditorCellConfig cellConfig = cellViews[i].GetComponent<EditorCellConfig>();
                if (cellConfig != null)
                {
                    MTJSONObject target = cellConfig.GetJsonData();
                    if (cellConfig.collection != null)
                    {
                        MTJSONObject collection = MTJSONObject.CreateDict();
                        collection.Add("type", (int)cellConfig.collection.type);
                        target.Add("collection", collection);
                    }
                        

                    target.Add("weight", StringUtil.TryParseString(targetInputs[i].text, 0));
                    targets.Add(target);
                }
            }
            return config;
        }
    }
}
