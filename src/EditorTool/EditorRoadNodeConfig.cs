/*
 * Holds one road cell's settings in the level editor: node type, entry and exit sides, the linked
 * next cell, teleport ids, camera target and force flags. ConfigIsError checks these settings
 * against the rules for the node type, and GetResource turns the result into a resource name plus
 * a rotation. The node reads its grid position from a sibling EditorCellConfig and registers with
 * RoadManager in the default Init. It loads and saves through MTJSONObject and sorts by type
 * priority through CompareTo.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using QuabeRex.Utils;

namespace EditorTool
{
    /// <summary>
    /// Pairs a resource name with a rotation in degrees, as chosen by GetResource.
    /// </summary>
    public struct ResourceInfo
    {
        public string path;
        public int rotation;
        public ResourceInfo(string path, int rotation)
        {
            this.path = path;
            this.rotation = rotation;
        }
    }

    [ExecuteInEditMode]
    public class EditorRoadNodeConfig : MonoBehaviour, System.IComparable
    {
        /// <summary>
        /// Teleport ids: -1 means none, and only ids above 0 are saved.
        /// </summary>
        public int teleInId;
        public int teleOutId;
        /// <summary>
        /// The grid cell this node links to, with -1 meaning unset. A CheckPointTail needs both
        /// values set and pointing at a CheckPointHead.
        /// </summary>
        public int nextCellRow;
        public int nextCellCol;
        public int cameraTarget = -1;
        public RoadNodeModel.NextRoadNodeDirection entrySide;
        public RoadNodeModel.NextRoadNodeDirection exitSide;
        public RoadNodeModel.RoadNodeType roadNodeType;
        public bool forceEntry = false;
        public bool forceExit = false;
        /// <summary>
        /// When true, ConfigIsError reports an error whatever the other fields hold. Nothing in
        /// this class sets it.
        /// </summary>
        public bool configError = false;

        /// <summary>
        /// Filled lazily by the properties below. While the sibling component is missing, each
        /// access runs GetComponent again.
        /// </summary>
        private EditorCellConfig _cellconfig = null;
        private EditorCellView _cellView = null;

        public GridPosition pos {
            get
            {
                // Builds a new GridPosition from the sibling cell config on each access, so it
                // follows that config's current row and col.
                return new GridPosition(cellconfig.row, cellconfig.col);
            }
        }

        public EditorCellConfig cellconfig
        {
            get
            {
                if (_cellconfig == null)
                {
                    _cellconfig = GetComponent<EditorCellConfig>();
                }
                return _cellconfig;
            }
        }

        public EditorCellView cellView
        {
            get
            {
                if (_cellView == null)
                {
                    _cellView = GetComponent<EditorCellView>();
                }
                return _cellView;
            }
        }
        /// <summary>
        /// Registration uses pos, which comes from the EditorCellConfig on this object, so that
        /// component must already hold the cell's row and col.
        /// </summary>
        public void Init(int row, int col)
        {
            forceEntry = false;
            forceExit = false;
            teleInId = -1;
            teleOutId = -1;
            nextCellRow = -1;
            nextCellCol = -1;
            entrySide = RoadNodeModel.NextRoadNodeDirection.None;
            exitSide = RoadNodeModel.NextRoadNodeDirection.None;
            cameraTarget = -1;
            roadNodeType = RoadNodeModel.RoadNodeType.Normal;
            RoadManager.instance.Add(pos, this);
        }

        public void Init(Dictionary<string, MTJSONObject> json, int row, int col)
        {
            // nextCellRow, nextCellCol, cameraTarget, exitSide and nodeType are required, and a
            // missing one throws KeyNotFoundException. The other fields fall back to the defaults
            // of the other Init. This overload does not register with RoadManager.
            nextCellRow = json["nextCellRow"].i;
            nextCellCol = json["nextCellCol"].i;
            cameraTarget = json["cameraTarget"].i;
            exitSide = (RoadNodeModel.NextRoadNodeDirection)json["exitSide"].i;
            // "nodeType" is the JSON key for roadNodeType, matching GetJsonData.
            roadNodeType = (RoadNodeModel.RoadNodeType)json["nodeType"].i;
            if (json.ContainsKey("entrySide"))
            {
                entrySide = (RoadNodeModel.NextRoadNodeDirection)json["entrySide"].i;
            }
            else
            {
                entrySide = RoadNodeModel.NextRoadNodeDirection.None;
            }
            if (json.ContainsKey("forceEntry"))
            {
                forceEntry = json["forceEntry"].b;
            }
            else {
                forceEntry = false;
            }
            if (json.ContainsKey("forceExit"))
            {
                forceExit = json["forceExit"].b;
            }
            else
            {
                forceExit = false;
            }
            if (json.ContainsKey("teleInId")) {
                teleInId = json["teleInId"].i;
            } else {
                teleInId = -1;
            }
            if (json.ContainsKey("teleOutId")) {
                teleOutId = json["teleOutId"].i;
            } else {
                teleOutId = -1;
            }
        }

        public bool IsForceDirection()
        {
            return IsForceEntry() || IsForceExit();
        }

        /// <summary>
        /// A force flag counts only when its side is set. A flag whose side is None is what the two
        /// error methods below report.
        /// </summary>
        public bool IsForceEntry()
        {
            return forceEntry && !(this.entrySide == RoadNodeModel.NextRoadNodeDirection.None);
        }

        public bool IsForceExit()
        {
            return forceExit && !(this.exitSide == RoadNodeModel.NextRoadNodeDirection.None);
        }

        public bool IsForceEntryError()
        {
            return forceEntry && this.entrySide == RoadNodeModel.NextRoadNodeDirection.None;
        }

        public bool IsForceExitError()
        {

            return forceExit && this.exitSide == RoadNodeModel.NextRoadNodeDirection.None;
        }

        /// <summary>
        /// Returns the stored side whenever the flag is on, even None, unlike IsForceEntry.
        /// </summary>
        public RoadNodeModel.NextRoadNodeDirection GetForceEntry()
        {
            return forceEntry ? this.entrySide : RoadNodeModel.NextRoadNodeDirection.None;
        }

        public RoadNodeModel.NextRoadNodeDirection GetForceExit()
        {
            return forceExit ? this.exitSide : RoadNodeModel.NextRoadNodeDirection.None;
        }

        /// <summary>
        /// Checks run in order: the configError field, then a force flag without a side, then the
        /// rules for the node type. Node types without a case never count as errors.
        /// </summary>
        private bool ConfigIsError()
        {
            if (configError)
            {
                return true;
            }
            if (IsForceEntryError() || IsForceExitError()) {
                return true;
            }
            switch (roadNodeType)
            {
                case RoadNodeModel.RoadNodeType.Normal:
                    {
                        // A Normal node needs both sides set and different from each other.
                        if (this.entrySide == RoadNodeModel.NextRoadNodeDirection.None ||
                          this.exitSide == RoadNodeModel.NextRoadNodeDirection.None ||
                          this.entrySide == this.exitSide)
                        {
                            return true;
                        }
                        return false;
                    }
                case RoadNodeModel.RoadNodeType.Head:
                    {
                        // Head and CheckPointHead must start a path, with no entry side and an
                        // exit side. Destination and CheckPointTail are the reverse.
                        if (this.entrySide != RoadNodeModel.NextRoadNodeDirection.None ||
                          this.exitSide == RoadNodeModel.NextRoadNodeDirection.None)
                        {
                            return true;
                        }
                        return false;
                    }
                case RoadNodeModel.RoadNodeType.Destination:
                    {
                        if (this.exitSide != RoadNodeModel.NextRoadNodeDirection.None ||
                          this.entrySide == RoadNodeModel.NextRoadNodeDirection.None)
                        {
                            return true;
                        }
                        return false;
                    }
                case RoadNodeModel.RoadNodeType.CheckPointHead:
                    {
                        if (this.entrySide != RoadNodeModel.NextRoadNodeDirection.None ||
                          this.exitSide == RoadNodeModel.NextRoadNodeDirection.None)
                        {
                            return true;
                        }
                        return false;
                    }
                case RoadNodeModel.RoadNodeType.CheckPointTail:
                    {
                        if (this.exitSide != RoadNodeModel.NextRoadNodeDirection.None ||
                          this.entrySide == RoadNodeModel.NextRoadNodeDirection.None)
                        {
                            return true;
                        }
                        // A tail must also name a next cell, and that cell must hold a
                        // CheckPointHead.
                        if (nextCellCol < 0 || nextCellRow < 0) {
                            return true;
                        }
                        bool findCheckPoint = false;
                        // FindObjectsOfType returns the active EditorRoadNodeConfig objects in the
                        // scene. The loop stops at the first node at the target cell, so only that
                        // node's type decides the result.
                        EditorRoadNodeConfig[] rList = FindObjectsOfType<EditorRoadNodeConfig>();
                        foreach (EditorRoadNodeConfig r in rList) {
                            if (r.pos.row == nextCellRow && r.pos.col == nextCellCol) {
                                if (r.roadNodeType == RoadNodeModel.RoadNodeType.CheckPointHead) {
                                    findCheckPoint = true;
                                }
                                break;
                            }
                        }
                        if (!findCheckPoint) {
                            return true;
                        }
                        return false;
                    }
                default:
                    {
                        return false;
                    }
            }
        }

        public ResourceInfo GetResource()
        {
            string url=null;
            int rotation = 0;
            // Any rule broken in ConfigIsError shows the error resource with no rotation, whatever
            // the type.
            if (ConfigIsError())
            {
                return new ResourceInfo("RoadNodeInEditorError", 0);
            }
            switch (roadNodeType)
            {
                case RoadNodeModel.RoadNodeType.Normal:
                    {
                        if(entrySide==exitSide){
                            url = "RoadNodeInEditorError";
                            return new ResourceInfo(url,rotation);
                        }
                        // Normal nodes are keyed by the sum of the two side values. Sums 6 and 24
                        // pick RoadNodeInEditor, with 6 rotated 90. Sums 10, 12, 18 and 20 pick
                        // RoadNodeInEditorTurn at 0, 90, 270 and 180 degrees. Sums 2, 4, 8 and 16
                        // pick the error resource, and any other sum leaves url null with rotation
                        // 0.
                        int checkNumber = ((int)entrySide) + ((int)exitSide);
                        switch (checkNumber)
                        {
                            case 2:
                                {
                                    url = "RoadNodeInEditorError";
                                    break;
                                }
                            case 4:
                                {
                                    url = "RoadNodeInEditorError";
                                    break;
                                }
                            case 6:
                                {
                                    rotation = 90;
                                    url = "RoadNodeInEditor";
                                    break;
                                }
                            case 8:
                                {
                                    url = "RoadNodeInEditorError";
                                    break;
                                }
                            case 16:
                                {
                                    url = "RoadNodeInEditorError";
                                    break;
                                }
                            case 24:
                                {
                                    url = "RoadNodeInEditor";
                                    break;
                                }
                            case 10:
                                {
                                    url = "RoadNodeInEditorTurn";
                                    break;
                                }
                            case 12:
                                {
                                    rotation = 90;
                                    url = "RoadNodeInEditorTurn";
                                    break;
                                }
                            case 18:
                                {
                                    rotation = 270;
                                    url = "RoadNodeInEditorTurn";
                                    break;
                                }
                            case 20:
                                {
                                    rotation = 180;
                                    url = "RoadNodeInEditorTurn";
                                    break;
                                }
                        }
                        break;
                    }
                // Head and CheckPointHead share the same begin resource. A type with no case
                // returns a null url.
                case RoadNodeModel.RoadNodeType.Head:
                    {
                        url = "RoadNodeInEditorPlatFormBegin";
                        break;
                    }
                case RoadNodeModel.RoadNodeType.CheckPointHead:
                    {
                        url = "RoadNodeInEditorPlatFormBegin";
                        break;
                    }
                case RoadNodeModel.RoadNodeType.CheckPointTail:
                    {
                        url = "RoadNodeInEditorLollipop";
                        break;
                    }
                case RoadNodeModel.RoadNodeType.Destination:
                    {
                        url = "RoadNodeInEditorDestination";
                        break;
                    }
            }
            return new ResourceInfo(url, rotation);
        }

        /// <summary>
        /// Sides, node type, camera target and the link are always written as integers. Force flags
        /// are written only when true and teleport ids only when above 0, so an id of 0 reloads as
        /// -1.
        /// </summary>
        public MTJSONObject GetJsonData()
        {
            MTJSONObject json = MTJSONObject.CreateDict();
            json.Add("nextCellRow", this.nextCellRow);
            json.Add("nextCellCol", this.nextCellCol);
            json.Add("exitSide", (int)this.exitSide);
            json.Add("entrySide", (int)this.entrySide);
            json.Add("cameraTarget", this.cameraTarget);
            json.Add("nodeType", (int)this.roadNodeType);
            if (this.forceEntry)
            {
                json.Add("forceEntry", this.forceEntry);
            }
            if (this.forceExit)
            {
                json.Add("forceExit", this.forceExit);
            }
            if (teleInId > 0) {
                json.Add("teleInId", this.teleInId);
            }
            if (teleOutId > 0) {
                json.Add("teleOutId", this.teleOutId);
            }
            return json;
        }

        /// <summary>
        /// True when the node's type matches any argument; with no arguments it returns false.
        /// </summary>
        public bool TestRoadNodeType(params RoadNodeModel.RoadNodeType[] types)
        {
            foreach (RoadNodeModel.RoadNodeType type in types)
            {
                if (type == this.roadNodeType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Orders nodes by GetTypePriority, lower first. When both nodes are Normal, each forced
        /// side lowers that node's number by one. So a Normal node forced on both sides (5) sorts
        /// before one forced on one side (6), which sorts before a plain one (7). The argument must
        /// be an EditorRoadNodeConfig, or the cast throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            EditorRoadNodeConfig a = (EditorRoadNodeConfig)obj;
            RoadNodeModel.RoadNodeType aType = this.roadNodeType;
            RoadNodeModel.RoadNodeType bType = a.roadNodeType;
            int aNumber = GetTypePriority(aType);
            int bNumber = GetTypePriority(bType);
            // The force adjustment applies only between two Normal nodes; across types the plain
            // priorities already keep them apart.
            if (aType == bType) {
                if (aType == RoadNodeModel.RoadNodeType.Normal) {
                    if (this.IsForceEntry()) {
                        aNumber--;
                    }
                    if (this.IsForceExit()) {
                        aNumber--;
                    }
                    if (a.IsForceEntry()) {
                        bNumber--;
                    }
                    if (a.IsForceExit()) {
                        bNumber--;
                    }
                }
            }
            if (aNumber == bNumber) {
                return 0;
            }
            if (aNumber > bNumber) {
                return 1;
            }
            return -1;
        }
        /// <summary>
        /// Priorities are Head 1, CheckPointHead 2, Normal 7, Destination 8, CheckPointTail 9, and
        /// 100 for any other type. Path starts therefore sort first and unlisted types last.
        /// </summary>
        private int GetTypePriority(RoadNodeModel.RoadNodeType type) {
            switch (type) {
                case RoadNodeModel.RoadNodeType.Head:
                    {
                        return 1;
                    }
                case RoadNodeModel.RoadNodeType.CheckPointHead:
                    {
                        return 2;
                    }
                case RoadNodeModel.RoadNodeType.Normal:
                    {
                        return 7;
                    }
                case RoadNodeModel.RoadNodeType.Destination:
                    {
                        return 8;
                    }
                case RoadNodeModel.RoadNodeType.CheckPointTail:
                    {
                        return 9;
                    }
                default:
                    return 100;
            }
        }
    }
}
