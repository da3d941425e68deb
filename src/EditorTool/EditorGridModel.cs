/*
 * Keeps the editor's board region and its wall segments, and reads, edits and writes the per-cell
 * settings of a level. EditorGridModel stores walls in a two-level dictionary keyed by doubled
 * grid coordinates: an even key is a cell row or column, and an odd key is the edge between two of
 * them. AdjustBorders trims and refills that map when the region changes, and SetBorders switches
 * walls on or off from the borderBase fields. Both go through SetBorder, which creates the wall
 * object on first use. EditorBorderConfig is the component on each wall object; its enable flag
 * drives its view's visibility. EditorCellConfig keeps a cell's flags, adds or removes the
 * matching part components in checkComponent, fills them from JSON in Parse and the collection
 * parsers, and writes them back in GetJsonData.
 */
using UnityEngine;
using System.Collections.Generic;
using QuabeRex.Utils;

namespace EditorTool
{
    public class EditorGridModel
    {
        /// <summary>
        /// The region being edited, in cell units; AdjustBorders and SetBorders bound the wall keys
        /// by it, e.g. startRow 1 and rowSpan 2 keep wall row keys from 1 to 7.
        /// </summary>
        public int startRow;
        public int startCol;
        public int rowSpan;
        public int colSpan;

        public int newStartRow;
        public int newStartCol;
        public int newRowSpan;
        public int newColSpan;

        public int nozzleMaxIn;

        public int flyMobMaxIn;
        public int maxHoneyNum;

        public string cameraMoveSequenceLevelBegin = string.Empty;

        public int backLines;

        /// <summary>
        /// Walls by [rowKey][colKey], both doubled: a wall between two columns has an even row key
        /// (row*2) and an odd column key (col*2±1), a wall between two rows the other way round.
        /// Disabled walls stay in the map; only AdjustBorders removes entries and destroys their
        /// objects.
        /// </summary>
        public Dictionary<int, Dictionary<int, EditorBorderConfig>> borders = new Dictionary<int, Dictionary<int, EditorBorderConfig>>();

        /// <summary>
        /// The cell SetBorders works from. -1 in one of them means a whole line: borderBaseCol -1
        /// covers every column of that row, borderBaseRow -1 every row of that column.
        /// </summary>
        public int borderBaseRow = -1;
        public int borderBaseCol = -1;

        /// <summary>
        /// The side of the base cell SetBorders acts on; borderSteady and borderHp are written to
        /// every wall it touches.
        /// </summary>
        public Direction borderDiretion = Direction.Right;
        public bool borderSteady = true;
        public int borderHp;

        public int cameraRowCount;
        public int cameraColCount;
        public CameraTrackType cameraTrackType;

        public EditorGridModel()
        {
        }

        /// <summary>
        /// Lists enabled walls only, as [rowKey,colKey,hp], with -1 in place of hp for steady
        /// walls; a steady wall at (0,1) gives "[0,1,-1]".
        /// </summary>
        public string GetInfo()
        {
            string info = "border info:\n";
            foreach (var b in borders)
            {
                foreach (var v in b.Value)
                {
                    if (v.Value.enable)
                    {
                        info += "[" + b.Key + "," + v.Key + "," + ((v.Value.borderConfig.isSteady) ? -1 : v.Value.borderConfig.hp) + "]";
                    }
                }
            }
            return info;
        }

        /// <summary>
        /// Brings the wall map in line with the current region: first drops every wall whose keys
        /// fall outside it, then calls SetBorder for each edge slot inside it. With no config each
        /// slot is created and takes the given type; with a config only the slots it lists are set,
        /// and type 0 becomes 1 so loaded walls come out enabled.
        /// </summary>
        public void AdjustBorders(EditorBoardConfig editorBoardConfig, GridConfig config, int type)
        {
            // Keys are collected and removed after the loop, since a Dictionary cannot be changed
            // while it is being enumerated.
            List<int> removeKeys = new List<int>();
            foreach (var b in borders)
            {
                // Row keys outside [startRow*2-1, (startRow+rowSpan)*2+1] are dropped whole; for
                // startRow 1 and rowSpan 2 that keeps 1 to 7.
                if (b.Key < startRow * 2 - 1 || b.Key > (startRow + rowSpan) * 2 + 1)
                {
                    removeKeys.Add(b.Key);
                    continue;
                }

                List<int> removeKey2s = new List<int>();
                foreach (var v in b.Value)
                {
                    if (v.Key >= startCol * 2 - 1 && v.Key <= (startCol + colSpan) * 2 + 1) continue;
                    removeKey2s.Add(v.Key);
                }
                // A row whose column keys are all outside goes to the outer removal, which
                // destroys all its walls, so none of them is destroyed here as well.
                if (removeKey2s.Count == b.Value.Count)
                {
                    removeKeys.Add(b.Key);
                    continue;
                }
                for (int i = 0; i < removeKey2s.Count; ++i)
                {
                    // The stored value is the EditorBorderConfig component, so its GameObject is
                    // destroyed through it.
                    GameObject.Destroy(b.Value[removeKey2s[i]].gameObject);
                    b.Value.Remove(removeKey2s[i]);
                }
            }
            for (int i = 0; i < removeKeys.Count; ++i)
            {
                foreach (var v in borders[removeKeys[i]])
                {
                    GameObject.Destroy(v.Value.gameObject);
                }
                borders.Remove(removeKeys[i]);
            }

            // Walls between columns: for each cell row i the row key is i*2, and the column keys
            // are the odd values from startCol*2-1 to (startCol+colSpan)*2-1, colSpan+1 of them;
            // for startCol 0 and colSpan 3 that is -1, 1, 3, 5.
            for (int i = startRow; i < startRow + rowSpan; ++i)
            {
                for (int j = startCol * 2 - 1, maxj = (startCol + colSpan) * 2 + 1; j < maxj; j += 2)
                {
                    // With no config, type 0 keeps each wall's enable flag as it is but still
                    // resets steadiness and hp to SetBorder's defaults.
                    if (config == null)
                    {
                        SetBorder(editorBoardConfig, type, i * 2, j);
                        continue;
                    }

                    if (config.borders.ContainsKey(i * 2) && config.borders[i * 2].ContainsKey(j))
                    {
                        if (type == 0)
                        {
                            SetBorder(editorBoardConfig, 1, i * 2, j, config.borders[i * 2][j].isSteady, config.borders[i * 2][j].hp);
                        }
                        else
                        {
                            SetBorder(editorBoardConfig, type, i * 2, j, config.borders[i * 2][j].isSteady, config.borders[i * 2][j].hp);
                        }
                    }
                }
            }
            // Walls between rows: odd row keys from startRow*2-1 to (startRow+rowSpan)*2-1,
            // rowSpan+1 lines, each with the even column key j*2 of every cell column.
            for (int i = startRow * 2 - 1, maxi = (startRow + rowSpan) * 2 + 1; i < maxi; i += 2)
            {
                for (int j = startCol; j < startCol + colSpan; ++j)
                {
                    if (config == null)
                    {
                        SetBorder(editorBoardConfig, type, i, j * 2);
                        continue;
                    }

                    if (config.borders.ContainsKey(i) && config.borders[i].ContainsKey(j * 2))
                    {
                        if (type == 0)
                        {
                            SetBorder(editorBoardConfig, 1, i, j * 2, config.borders[i][j * 2].isSteady, config.borders[i][j * 2].hp);
                        }
                        else
                        {
                            SetBorder(editorBoardConfig, type, i, j * 2, config.borders[i][j * 2].isSteady, config.borders[i][j * 2].hp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns walls on (add) or off beside the base cell. A base inside the region touches one
        /// wall; base column -1 touches the wall above or below every cell of the row, and base row
        /// -1 the wall left or right of every cell of the column. Directions that do not fit the
        /// case, and bases outside the region that are not -1, change nothing.
        /// </summary>
        public void SetBorders(EditorBoardConfig editorBoardConfig, bool add)
        {
            int type = add ? 1 : -1;
            // The range includes startRow+rowSpan, one past the last cell row: startRow 0 and
            // rowSpan 2 accept base row 2, which with Down gives row key 3, the edge past row 1.
            if (borderBaseRow >= startRow && borderBaseRow <= startRow + rowSpan)
            {
                int row = 0;
                int col = 0;
                if (borderBaseCol >= startCol && borderBaseCol <= startCol + colSpan)
                {
                    // Up and Down move the row key by one to the edge above or below, Left and
                    // Right move the column key; base (2,3) with Up sets wall (5,6).
                    if (borderDiretion == Direction.Up)
                    {
                        row = 1;
                    }
                    else if (borderDiretion == Direction.Down)
                    {
                        row = -1;
                    }
                    else if (borderDiretion == Direction.Left)
                    {
                        col = -1;
                    }
                    else if (borderDiretion == Direction.Right)
                    {
                        col = 1;
                    }
                    else
                    {
                        return;
                    }
                    SetBorder(editorBoardConfig, type, borderBaseRow * 2 + row, borderBaseCol * 2 + col, borderSteady, borderHp);
                }
                else if (borderBaseCol == -1)
                {
                    if (borderDiretion == Direction.Up)
                    {
                        row = 1;
                    }
                    else if (borderDiretion == Direction.Down)
                    {
                        row = -1;
                    }
                    else
                    {
                        return;
                    }

                    // col stays 0 here, so each column key is the even key of a cell column.
                    for (int j = 0; j < colSpan; ++j)
                    {
                        SetBorder(editorBoardConfig, type, borderBaseRow * 2 + row, (startCol + j) * 2 + col, borderSteady, borderHp);
                    }
                }
            }
            else if (borderBaseRow == -1)
            {
                int row = 0;
                int col = 0;

                if (borderDiretion == Direction.Left)
                {
                    col = -1;
                }
                else if (borderDiretion == Direction.Right)
                {
                    col = 1;
                }
                else
                {
                    return;
                }

                // Same inclusive range as the row check, so base column startCol+colSpan can reach
                // the region's last column edge.
                if (borderBaseCol >= startCol && borderBaseCol <= startCol + colSpan)
                {
                    for (int i = 0; i < rowSpan; ++i)
                    {
                        SetBorder(editorBoardConfig, type, (startRow + i) * 2 + row, borderBaseCol * 2 + col, borderSteady, borderHp);
                    }
                }
            }
        }

        /// <summary>
        /// Creates the wall object for a slot on first use, then updates it. Steadiness and hp are
        /// always overwritten, with true and 0 when not passed. type above 0 enables the wall,
        /// below 0 disables it, and 0 keeps its current flag. UpdateView runs last so the view
        /// shows the flag just set.
        /// </summary>
        private void SetBorder(EditorBoardConfig editorBoardConfig, int type, int key1, int key2, bool isSteady = true, int hp = 0)
        {
            if (!borders.ContainsKey(key1))
            {
                borders.Add(key1, new Dictionary<int, EditorBorderConfig>());
            }
            if (!borders[key1].ContainsKey(key2))
            {
                GameObject border = editorBoardConfig.addObject(editorBoardConfig.borderLayer, "Assets/Editor/Prefabs/BorderWall.prefab");
                // Halving the doubled keys puts the wall on the cell edge in cell units: key (2,3)
                // lands at x 1.5, y 1, between columns 1 and 2.
                border.transform.localPosition = new Vector3(key2 / 2f, key1 / 2f, 0);
                // An odd column key is a wall between columns and keeps the prefab's rotation; an
                // even one is a wall between rows, so the object is flipped on y and turned -90
                // degrees.
                if ((key2 + 1) % 2 == 0)
                {
                    border.transform.localEulerAngles = new Vector3(0, 0, 0);
                }
                else
                {
                    border.transform.localScale = new Vector3(border.transform.localScale.x, -border.transform.localScale.y, border.transform.localScale.z);
                    border.transform.localEulerAngles = new Vector3(0, 0, -90);
                }
                borders[key1].Add(key2, border.GetComponent<EditorBorderConfig>());
            }

            borders[key1][key2].borderConfig.isSteady = isSteady;
            borders[key1][key2].borderConfig.hp = hp;

            if (type > 0)
            {
                borders[key1][key2].enable = true;
            }
            else if (type < 0)
            {
                borders[key1][key2].enable = false;
            }
            borders[key1][key2].UpdateView();
        }

    }

    /// <summary>
    /// Per-wall component: enable says whether the wall is on, borderConfig holds the steadiness
    /// and hp that SetBorder writes and GetInfo reads, and UpdateView shows or hides borderView to
    /// match enable.
    /// </summary>
    [ExecuteInEditMode]
    public class EditorBorderConfig : MonoBehaviour
    {
        public bool enable = false;
        public BorderConfig borderConfig = null;

        public GameObject borderView = null;

        void Update()
        {
        }

        public void UpdateView()
        {
            borderView.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Holds one cell's settings in the editor. The has* flags say which part components the cell
    /// should carry, and checkComponent adds or destroys them to match.
    /// </summary>
    [ExecuteInEditMode]
    public class EditorCellConfig : MonoBehaviour
    {
        /// <summary>
        /// Cell属性
        /// </summary>
        public bool enable = true;      //是否影响周边
        /// <summary>
        /// -1 means no generator; GetJsonData writes the id only when it differs from -1.
        /// </summary>
        [HideInInspector]
        public int generatorId = -1;
        public bool hasElement = false;
        public bool hasAddition = false;
        public bool hasObstacle = false;
        public bool hasCollection = false;
        public bool hasConveyor = false;
        public bool hasRoadNode = false;
        /// <summary>
        /// A shaft cell carries only camera data and no parts; Parse stops right after reading this
        /// flag.
        /// </summary>
        public bool isShaft = false;
        public bool hasNozzle = false;
        public bool hasJam = false;
        public bool isExit = false;

        /// <summary>
        /// cameraTargetOffset and cameraWaterLevel are read and written only while idForCamera is
        /// above 0; 0, None and -1 are the unset values and are not written.
        /// </summary>
        public int idForCamera = 0;
        public CameraDirection cameraTargetOffset = CameraDirection.None;
        public int cameraWaterLevel = -1;
        public int cameraMoveToId = 0;

        /// <summary>
        /// Cell数据
        /// </summary>
        [HideInInspector]
        public EditorElementConfig element = null;
        [HideInInspector]
        public EditorAdditionConfig addition = null;
        [HideInInspector]
        public EditorObstacleConfig obstacle = null;
        [HideInInspector]
        public EditorCollectionConfig collection = null;
        [HideInInspector]
        public EditorConveyorConfig conveyor = null;
        [HideInInspector]
        public EditorRoadNodeConfig roadNode = null;
        [HideInInspector]
        public EditorNozzleConfig nozzle = null;
        [HideInInspector]
        public EditorCellView cellView = null;

        /// <summary>
        /// 打开编辑器时需要
        /// </summary>
        public int row = 0;
        /// <summary>
        /// row and col are the cell's position; neither Init nor Parse sets them, and new
        /// collection and road node components take their position from them.
        /// </summary>
        public int col = 0;
        public GeneratorDirection direction = GeneratorDirection.None;
        public ElementColor dyeRugColor = ElementColor.None;
        /// <summary>
        /// Written only when above 0.
        /// </summary>
        public int teleporterId = 0;

        /// <summary>
        /// Init runs only while cellView is still null, so it resets the flags when the component
        /// first gets its view, not on every enable.
        /// </summary>
        void OnEnable()
        {
            if (cellView == null)
            {
                cellView = gameObject.GetComponent<EditorCellView>();
                Init();
            }
        }

        /// <summary>
        /// Resets every flag and id to its empty value; the component fields (element, addition and
        /// so on) and row and col are left as they are.
        /// </summary>
        public void Init()
        {
            generatorId = -1;
            isShaft = false;
            direction = GeneratorDirection.None;
            dyeRugColor = ElementColor.None;
            enable = true;
            hasElement = false;
            hasAddition = false;
            hasObstacle = false;
            hasCollection = false;
            hasConveyor = false;
            hasRoadNode = false;
            hasNozzle = false;
            hasJam = false;
            isExit = false;
            idForCamera = 0;
            cameraMoveToId = 0;
            cameraTargetOffset = CameraDirection.None;
            cameraWaterLevel = -1;
            teleporterId = 0;
        }

        //通过editor中 Update 状态进行刷新
        void Update()
        {
            propertyChanged();
        }

        /// <summary>
        /// checkComponent runs before FreshView so the view sees components that match the current
        /// flags.
        /// </summary>
        public void propertyChanged()
        {
            if (!isSelected())
                return;

            checkComponent();
            cellView.FreshView();
        }

        private bool isSelected()
        {
            return false;
        }

        /// <summary>
        /// Reconciles each part component with its flag. When the flag is set, an existing
        /// component is reused, or a new one is added and initialised with defaults. When it is
        /// clear, the component held in the field is destroyed with DestroyImmediate, which also
        /// works in edit mode. Every call handles all seven parts, so a caller that sets one flag
        /// also applies the current value of the others.
        /// </summary>
        private void checkComponent()
        {
            //element
            if (hasElement)
            {
                element = gameObject.GetComponent<EditorElementConfig>();
                if (element == null)
                {
                    element = gameObject.AddComponent<EditorElementConfig>();
                    element.Init();
                    // The handler is attached only when the component is added here; an element
                    // already on the object gets none from this call.
                    element.PropertyChangeEvent += () =>
                    {
                        propertyChanged();
                    };
                }
            }
            else
            {
                // The field keeps its reference after destruction, and Unity's bool check treats a
                // destroyed component as false, so a second call does not destroy it again.
                if (element)
                {
                    DestroyImmediate(element);
                }
            }

            //addition
            if (hasAddition)
            {
                addition = gameObject.GetComponent<EditorAdditionConfig>();
                if (addition == null)
                {
                    addition = gameObject.AddComponent<EditorAdditionConfig>();
                    addition.Init();
                }
            }
            else
            {
                if (addition)
                {
                    DestroyImmediate(addition);
                }
            }

            //obstacle
            if (hasObstacle)
            {
                obstacle = gameObject.GetComponent<EditorObstacleConfig>();
                if (obstacle == null)
                {
                    obstacle = gameObject.AddComponent<EditorObstacleConfig>();
                    obstacle.Init();
                }
            }
            else
            {
                if (obstacle)
                {
                    DestroyImmediate(obstacle);
                }
            }

            //collection
            if (hasCollection)
            {
                collection = gameObject.GetComponent<EditorCollectionConfig>();
                if (collection == null)
                {
                    collection = gameObject.AddComponent<EditorCollectionConfig>();
                    // A new collection is created as a Bear at this cell's row and col.
                    collection.Init(CollectionType.Bear, row, col, 2, 1);
                }
            }
            else
            {
                if (collection)
                {
                    DestroyImmediate(collection);
                }
            }

            //conveyor
            if (hasConveyor)
            {
                conveyor = gameObject.GetComponent<EditorConveyorConfig>();
                if (conveyor == null)
                {
                    conveyor = gameObject.AddComponent<EditorConveyorConfig>();
                    conveyor.Init();
                }
            }
            else
            {
                if (conveyor)
                {
                    DestroyImmediate(conveyor);
                }
            }

            //roadNode(sugar line)
            if (hasRoadNode)
            {
                roadNode = gameObject.GetComponent<EditorRoadNodeConfig>();
                if (roadNode == null)
                {
                    roadNode = gameObject.AddComponent<EditorRoadNodeConfig>();
                    // Road nodes take the cell's position, so row and col must be set before the
                    // flag is applied.
                    roadNode.Init(row, col);
                }
            }
            else
            {
                if (roadNode)
                {
                    DestroyImmediate(roadNode);
                }
            }

            //nozzle
            if (hasNozzle)
            {
                nozzle = gameObject.GetComponent<EditorNozzleConfig>();
                if (nozzle == null)
                {
                    nozzle = gameObject.AddComponent<EditorNozzleConfig>();
                    nozzle.Init();
                }
            }
            else
            {
                if (nozzle)
                {
                    DestroyImmediate(nozzle);
                }
            }
        }

        /// <summary>
        /// Reads one cell from its JSON dictionary, starting from Init so any absent key ends at
        /// its default. Camera keys and isShaft are read for every cell; a disabled cell or a shaft
        /// stops there with its part flags clear, without calling checkComponent. Otherwise flags
        /// are set from the keys present, checkComponent creates or removes components, and each
        /// present part is filled from its sub-dictionary.
        /// </summary>
        public void Parse(Dictionary<string, MTJSONObject> json)
        {
            Init();

            if (json.ContainsKey("enable"))
                enable = json["enable"].b;
            else
                enable = true;

            // cameraTargetOffset and cameraWaterLevel are read only together with cameraTarget,
            // matching how GetJsonData writes them.
            if (json.ContainsKey("cameraTarget"))
            {
                idForCamera = json["cameraTarget"].i;
                if (json.ContainsKey("cameraTargetOffset"))
                {
                    cameraTargetOffset = (CameraDirection)json["cameraTargetOffset"].i;
                }
                else
                {
                    cameraTargetOffset = CameraDirection.None;
                }

                if (json.ContainsKey("cameraWaterLevel"))
                {
                    cameraWaterLevel = json["cameraWaterLevel"].i;
                }
                else
                {
                    cameraWaterLevel = -1;
                }
            }
            else
                idForCamera = 0;

            if (json.ContainsKey("cameraMoveToId"))
            {
                cameraMoveToId = json["cameraMoveToId"].i;
            }
            else
            {
                cameraMoveToId = 0;
            }

            if (json.ContainsKey("isShaft"))
                isShaft = json["isShaft"].b;
            else
                isShaft = false;

            if (!enable || isShaft) return;

            if (json.ContainsKey("addition"))
                hasAddition = true;
            if (json.ContainsKey("element"))
                hasElement = true;
            if (json.ContainsKey("obstacle"))
                hasObstacle = true;
            if (json.ContainsKey("conveyor"))
                hasConveyor = true;
            if (json.ContainsKey("roadNode"))
                hasRoadNode = true;

            if (json.ContainsKey("generatorId"))
                generatorId = json["generatorId"].i;
            else
                generatorId = -1;

            if (json.ContainsKey("teleId"))
                teleporterId = json["teleId"].i;
            else
                teleporterId = 0;

            if (json.ContainsKey("nozzle"))
                hasNozzle = true;
            else
                hasNozzle = false;

            // Init cleared hasCollection, so this call also destroys any collection component;
            // ParseCollection or ParseTargetCollection must therefore run after Parse, not before.
            checkComponent();

            // Components now exist for exactly the keys present, so each Init has a component to
            // fill; for absent keys the field is set to null after checkComponent has destroyed
            // any old one.
            if (json.ContainsKey("addition"))
                addition.Init(json["addition"].dict);
            else
                addition = null;

            if (json.ContainsKey("element"))
            {
                hasElement = true;
                element.Init(json["element"].dict);
            }
            else
                element = null;

            if (json.ContainsKey("obstacle"))
                obstacle.Init(json["obstacle"].dict);
            else
                obstacle = null;

            if (json.ContainsKey("conveyor"))
                conveyor.Init(json["conveyor"].dict);
            else
                conveyor = null;

            if (json.ContainsKey("roadNode"))
                roadNode.Init(json["roadNode"].dict, row, col);
            else
                roadNode = null;

            // Stored as 1 to 4 for Up, Down, Left, Right; any other number reads as None.
            if (json.ContainsKey("direction"))
                direction = SerializeDirection(json["direction"].i);
            else
                direction = GeneratorDirection.None;

            if (json.ContainsKey("dyeRug"))
                dyeRugColor = (ElementColor)json["dyeRug"].i;
            else
                dyeRugColor = ElementColor.None;

            if (json.ContainsKey("nozzle"))
            {
                hasNozzle = true;
                nozzle.Init(json["nozzle"].dict);
            }
            else
            {
                hasNozzle = false;
                nozzle = null;
            }

            if (json.ContainsKey("isExit"))
            {
                isExit = json["isExit"].b;
            }
            else
            {
                isExit = false;
            }

            if (json.ContainsKey("Jam"))
            {
                hasJam = json["Jam"].b;
            }
            else
            {
                hasJam = false;
            }
        }

        /// <summary>
        /// Makes sure the cell has an element and sets it to a colourless Fairy; checkComponent
        /// also applies the other flags as they stand. The next two methods differ only in the
        /// element type they set.
        /// </summary>
        public void SetCellRoadHead()
        {
            hasElement = true;
            checkComponent();
            element.color = ElementColor.None;
            element.type = ElementType.Fairy;
        }

        public void SetCellRoadDes()
        {
            hasElement = true;
            checkComponent();
            element.color = ElementColor.None;
            element.type = ElementType.FairyDestination;
        }

        public void SetCellRoadCheckPointTail()
        {
            hasElement = true;
            checkComponent();
            element.color = ElementColor.None;
            element.type = ElementType.Lollipop;
        }

        /// <summary>
        /// Writes the cell back in the shape Parse reads, with camera target keys first. A disabled
        /// cell writes only camera keys and enable false, and returns null when it has none, so
        /// callers must accept null. A shaft writes isShaft and cameraMoveToId and stops. Other
        /// cells write each present part and every value that is not at its default.
        /// </summary>
        public MTJSONObject GetJsonData()
        {
            MTJSONObject result = MTJSONObject.CreateDict();
            if (idForCamera > 0)
            {
                result.Add("cameraTarget", idForCamera);
                if (cameraTargetOffset != CameraDirection.None)
                {
                    result.Add("cameraTargetOffset", (int)cameraTargetOffset);
                }

                if (cameraWaterLevel > -1)
                {
                    result.Add("cameraWaterLevel", cameraWaterLevel);
                }
            }

            // Parse defaults enable to true, so a disabled cell has to write it explicitly.
            if (!enable)
            {
                if (cameraMoveToId > 0)
                    result.Add("cameraMoveToId", cameraMoveToId);
                if (result.count > 0)
                {
                    result.Add("enable", enable);
                    return result;
                }
                else
                    return null;
            }
            if (isShaft)
            {
                result.Add("isShaft", true);
                if (cameraMoveToId > 0)
                    result.Add("cameraMoveToId", cameraMoveToId);
                return result;
            }

            if (addition != null)
            {
                result.Add("addition", addition.GetJsonData());
            }
            if (element != null)
            {
                result.Add("element", element.GetJsonData());
            }
            if (obstacle != null)
            {
                result.Add("obstacle", obstacle.GetJsonData());
            }
            if (generatorId != -1)
            {
                result.Add("generatorId", generatorId);
            }
            if (conveyor != null)
            {
                result.Add("conveyor", conveyor.GetJsonData());
            }
            if (roadNode != null)
            {
                result.Add("roadNode", roadNode.GetJsonData());
            }
            if (direction != GeneratorDirection.None)
            {
                result.Add("direction", deserializeDirection(direction));
            }
            if (dyeRugColor != ElementColor.None)
            {
                result.Add("dyeRug", (int)dyeRugColor);
            }
            if (teleporterId > 0)
            {
                result.Add("teleId", teleporterId);
            }
            if (nozzle != null)
            {
                result.Add("nozzle", nozzle.GetJsonData());
            }
            if (isExit)
            {
                result.Add("isExit", true);
            }
            if (hasJam)
            {
                result.Add("Jam", hasJam);
            }
            if (idForCamera > 0)
            {
                result.Add("cameraTarget", idForCamera);
            }
            if (idForCamera > 0 && cameraTargetOffset != CameraDirection.None)
            {
                result.Add("cameraTargetOffset", (int)cameraTargetOffset);
            }
            if (idForCamera > 0 && cameraWaterLevel > -1)
            {
                result.Add("cameraWaterLevel", cameraWaterLevel);
            }
            if (cameraMoveToId > 0)
            {
                result.Add("cameraMoveToId", cameraMoveToId);
            }
            // An enabled cell with nothing else still gets enable true, so this path never returns
            // an empty object.
            if(result.dict.Count == 0 && enable)
            {
                result.Add("enable", true);
            }
            return result;
        }

        /// <summary>
        /// Returns null when the cell has no collection; otherwise returns the collection's own
        /// JSON with this cell's row and col added.
        /// </summary>
        public MTJSONObject GetCollectionJSONData()
        {
            MTJSONObject result = null;
            if (collection != null)
            {
                result = collection.GetJsonData();
                result.Add("row", row);
                result.Add("col", col);
            }
            return result;
        }

        /// <summary>
        /// A null json clears hasCollection, so checkComponent destroys the collection and the
        /// field is set to null; otherwise the component is created if needed and filled from json.
        /// checkComponent also applies the other current flags.
        /// </summary>
        public void ParseCollection(Dictionary<string, MTJSONObject> json)
        {
            if (json != null)
            {
                hasCollection = true;
            }
            else
            {
                hasCollection = false;
            }
            checkComponent();
            if (hasCollection)
            {
                collection.Init(json);
            }
            else
            {
                collection = null;
            }
        }

        /// <summary>
        /// Reads the entry under json's collection key and sets it to fixed values before filling
        /// the component: row and col 1, both spans 1 and direction 1. The keys are added to that
        /// entry itself, so the caller's JSON gains them. A null json, a missing key or a null
        /// entry leave the cell without a collection.
        /// </summary>
        public void ParseTargetCollection(Dictionary<string, MTJSONObject> json)
        {
            hasCollection = false;
            MTJSONObject targetJson = null;
            if(json != null)
            {
                if(json.ContainsKey("collection"))
                {
                    targetJson = json["collection"];
                    if(targetJson != null)
                    {
                        targetJson.Add("row", 1);
                        targetJson.Add("col", 1);
                        targetJson.Add("rowSpan", 1);
                        targetJson.Add("colSpan", 1);
                        targetJson.Add("direction", 1);
                        hasCollection = true;
                    }
                }
            }
            checkComponent();

            if(hasCollection)
            {
                collection.Init(targetJson.dict);
            }
            else
            {
                collection = null;
            }
        }

        /// <summary>
        /// Maps stored numbers to directions; deserializeDirection below is its inverse, so Left is
        /// written as 3 and reads back as Left. Unknown numbers become None, which GetJsonData does
        /// not write.
        /// </summary>
        private GeneratorDirection SerializeDirection(int dir)
        {
            switch (dir)
            {
                case 1:
                    return GeneratorDirection.Up;
                case 2:
                    return GeneratorDirection.Down;
                case 3:
                    return GeneratorDirection.Left;
                case 4:
                    return GeneratorDirection.Right;
                default:
                    return GeneratorDirection.None;
            }
        }

        /// <summary>
        /// None and any unlisted value give 0, which SerializeDirection reads back as None.
        /// </summary>
        private int deserializeDirection(GeneratorDirection v)
        {
            if (v == GeneratorDirection.Up)
            {
                return 1;
            }
            else if (v == GeneratorDirection.Down)
            {
                return 2;
            }
            else if (v == GeneratorDirection.Left)
            {
                return 3;
            }
            else if (v == GeneratorDirection.Right)
            {
                return 4;
            }
            else
            {
                return 0;
            }
        }
    }
}
