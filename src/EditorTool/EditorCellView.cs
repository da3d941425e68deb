/*
 * Keeps a level-editor cell's visuals in step with the EditorCellConfig on the same GameObject.
 * Each kind of visual lives under its own named child transform, a layer, which InitView finds by
 * name. FreshView then walks every layer in a fixed order. For each flag or type in the config, it
 * either passes a prefab path to addObject for that layer or clears the layer with
 * removeChildObject. Most layers are cleared first and then filled, so a refresh rebuilds them
 * from the current config, while tile, exit, jam and generator keep any child they already have.
 * RefreshRoad repeats only the road step and needs the layers and config that FreshView resolves.
 */
using System;
using UnityEngine;

namespace EditorTool
{
    public class EditorCellView : MonoBehaviour
    {
        /// <summary>
        /// Each layer transform below is hidden from the Inspector and filled by name lookup in
        /// InitView.
        /// </summary>
        [HideInInspector]
        public Transform Tile = null;
        [HideInInspector]
        public Transform ExitTF = null;
        [HideInInspector]
        public Transform Addition = null;
        [HideInInspector]
        public Transform Element = null;
        [HideInInspector]
        public Transform Obstacle = null;
        [HideInInspector]
        public Transform Conveyor = null;
        [HideInInspector]
        public Transform RoadNode = null;
        [HideInInspector]
        public Transform jam = null;
        [HideInInspector]
        public Transform DyeRug = null;
        [HideInInspector]
        public Transform CameraId = null;
        [HideInInspector]
        public Transform Generator = null;
        [HideInInspector]
        public Transform Direction = null;
        [HideInInspector]
        public Transform Shaft = null;
        [HideInInspector]
        public Transform CollectionTF = null;
        [HideInInspector]
        public Transform Grid = null;
        /// <summary>
        /// Filled by initModel from the same GameObject when still null, so a value set beforehand
        /// is kept.
        /// </summary>
        [HideInInspector]
        public EditorCellConfig cellModel = null;

        private const int EDITOR_LOCK = 16;
        private Rect[] nums = new Rect[] {
            new Rect(0, 201, 46, 55),
            new Rect(181, 145, 34, 55),
            new Rect(146, 201, 46, 55),
            new Rect(46, 143, 46, 55),
            new Rect(49, 201, 45, 54),
            new Rect(195, 200, 46, 56),
            new Rect(98, 201, 46, 54),
            new Rect(135, 144, 45, 55),
            new Rect(93, 143, 46, 55),
            new Rect(0, 144, 42, 55)
        };
        /// <summary>
        /// Transform.Find looks up children by name, so a field stays null when the cell prefab has
        /// no child of that name. A set Tile guards the first seven lookups together, so once Tile
        /// is set those layers are not looked up again. Exit and Jam are each looked up only while
        /// null, and the last six layers are looked up again on every call.
        /// </summary>
        public void InitView()
        {
            if (Tile == null)
            {
                Tile = gameObject.transform.Find("Tile");
                Addition = gameObject.transform.Find("Addition");
                Element = gameObject.transform.Find("Element");
                Obstacle = gameObject.transform.Find("Obstacle");
                Generator = gameObject.transform.Find("Generator");
                Direction = gameObject.transform.Find("Direction");
                Shaft = gameObject.transform.Find("Shaft");
            }

            if (ExitTF == null)
            {
                ExitTF = gameObject.transform.Find("Exit");
            }
            if (jam == null)
            {
                jam = gameObject.transform.Find("Jam");
            }
            CollectionTF = gameObject.transform.Find("Collection");
            Grid = gameObject.transform.Find("Grid");
            Conveyor = gameObject.transform.Find("Conveyor");
            RoadNode = gameObject.transform.Find("RoadNode");
            DyeRug = gameObject.transform.Find("DyeRug");
            CameraId = gameObject.transform.Find("CameraId");
        }

        /// <summary>
        /// The GameObject must carry an EditorCellConfig, since FreshView reads cellModel straight
        /// after this call.
        /// </summary>
        private void initModel()
        {
            if (cellModel == null)
            {
                cellModel = gameObject.GetComponent<EditorCellConfig>();
            }
        }

        /// <summary>
        /// InitView and initModel must run first because every step below dereferences a layer
        /// transform and cellModel. Each layer child therefore has to exist on the cell prefab.
        /// </summary>
        public void FreshView()
        {
            InitView();
            initModel();

            //tile
            if (cellModel.enable)
            {
                // Only adds when the layer is empty, so an existing tile is kept across refreshes
                // rather than rebuilt.
                if (Tile.childCount < 1)
                {
                    var url = "Assets/Editor/Prefabs/Cell/tile0.prefab";
                    addObject(Tile, url);
                }
            }
            else
            {
                removeChildObject(Tile);
            }

            //exit
            if (cellModel.isExit)
            {
                if (ExitTF.childCount < 1)
                {
                    var url = "Assets/Editor/Prefabs/Cell/Exit.prefab";
                    addObject(ExitTF, url);
                }
            }
            else
            {
                removeChildObject(ExitTF);
            }

            //jam
            if (cellModel.hasJam)
            {
                // Only adds a jam when none exists, so repeated refreshes never stack instances.
                if (jam.childCount < 1)
                {
                    addObject(jam, "Assets/Editor/Prefabs/Level/Additions/Jam.prefab");
                }
            }
            else
            {
                removeChildObject(jam);
            }

            //generator
            if (cellModel.generatorId != -1)
            {
                if (Generator.childCount < 1)
                {
                    var url = "Assets/Editor/Prefabs/genPoint.prefab";
                    addObject(Generator, url);
                }
            }
            else
            {
                removeChildObject(Generator);
            }

            //direction
            if (cellModel.direction == GeneratorDirection.None)
            {
                removeChildObject(Direction);
            }
            else
            {
                // dir stays null when addObject gives no object or the existing child is not a
                // RectTransform, and then only the rotation step is skipped.
                RectTransform dir = null;
                if (Direction.childCount < 1)
                {
                    var url = "Assets/Editor/Prefabs/arrow.prefab";
                    var arrow = addObject(Direction, url);
                    dir = arrow != null ? arrow.transform as RectTransform : null;
                }
                else
                {
                    dir = Direction.GetChild(0) as RectTransform;
                }
                // Down keeps the arrow at 0 degrees, while Up turns it to 180, Left to 270 and
                // Right to 90 about z. Any other non-None value leaves 0. eulerAngles sets the
                // world rotation, so parent rotations do not add to these angles.
                var rota = Vector3.zero;
                if (cellModel.direction == GeneratorDirection.Up)
                {
                    rota = new Vector3(0, 0, 180);
                }
                else if (cellModel.direction == GeneratorDirection.Down)
                {
                    rota = new Vector3(0, 0, 0);
                }
                else if (cellModel.direction == GeneratorDirection.Left)
                {
                    rota = new Vector3(0, 0, 270);
                }
                else if (cellModel.direction == GeneratorDirection.Right)
                {
                    rota = new Vector3(0, 0, 90);
                }
                if (dir != null)
                {
                    dir.eulerAngles = rota;
                }
            }

            //addition
            if (cellModel.hasAddition)
            {
                if (cellModel.addition.type == AdditionType.None)
                {
                    removeChildObject(Addition);
                }
                else
                {
                    // Clearing first means the addition is rebuilt on every refresh, so a changed
                    // addition type swaps the prefab.
                    removeChildObject(Addition);
                    if (Addition.childCount < 1)
                    {
                        var res = cellModel.addition.GetResource();
                        // GetResource supplies the prefab name inside the Additions folder.
                        var url = "Assets/Editor/Prefabs/Level/Additions/" + res + ".prefab";
                        addObject(Addition, url);
                    }
                    // The prefab's children stand for hit points: the first hp children are shown
                    // and the rest hidden. For hp = 2 with four children, indices 0 and 1 are
                    // active and 2 and 3 inactive. An hp of 0 or less hides them all.
                    if (Addition.childCount > 0)
                    {
                        var tf = Addition.GetChild(0);
                        if (tf != null)
                        {
                            for (int i = 0; i < tf.childCount; i++)
                            {
                                if (i <= (cellModel.addition.hp - 1))
                                {
                                    tf.GetChild(i).gameObject.SetActive(true);
                                }
                                else
                                {
                                    tf.GetChild(i).gameObject.SetActive(false);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                removeChildObject(Addition);
            }

            //Element
            if (cellModel.hasElement)
            {
                if (cellModel.element.type == ElementType.None)
                {
                    removeChildObject(Element);
                }
                else
                {
                    removeChildObject(Element);
                    if (Element.childCount < 1)
                    {
                        var res = cellModel.element.GetResource();
                        var url = "";
                        // The prefab folder is picked by type. A Jelly with color value 0 comes
                        // from the Cell folder. PopcornBucket and JamJar use the bare enum name,
                        // so no colour suffix enters their path. Every other type, MusicNote
                        // included, uses GetResource under Elements.
                        if (cellModel.element.color == 0 && cellModel.element.type == ElementType.Jelly)
                        {
                            url = "Assets/Editor/Prefabs/Cell/" + res + ".prefab";
                        }
                        else if (cellModel.element.type == ElementType.MusicNote)
                        {
                            url = "Assets/Editor/Prefabs/Level/Elements/" + res + ".prefab";
                        }
                        else if (cellModel.element.type == ElementType.PopcornBucket)
                        {
                            url = "Assets/Editor/Prefabs/Level/Elements/" + ElementType.PopcornBucket + ".prefab";

                        }
                        else if (cellModel.element.type == ElementType.JamJar)
                        {
                            url = "Assets/Editor/Prefabs/Level/Elements/" + ElementType.JamJar + ".prefab";
                        }
                        else
                        {
                            url = "Assets/Editor/Prefabs/Level/Elements/" + res + ".prefab";
                        }
                        addObject(Element, url);
                        if (Element.childCount > 0)
                        {
                            var c = Element.GetChild(0).childCount;

                            if (c > 0)
                            {
                                var tf = Element.GetChild(0);
                                // Children whose name starts with HP are variants for each hp
                                // value, and only the one named HP plus the current hp stays
                                // active. Every child not starting with HP is always shown. For hp
                                // = 2, HP2 and any unprefixed child are active while HP1 and HP3
                                // are hidden.
                                var hpName = "HP" + cellModel.element.hp;
                                for (int i = 0; i < c; i++)
                                {
                                    var go = tf.GetChild(i).gameObject;
                                    if (go.name == hpName || !go.name.StartsWith("HP"))
                                    {
                                        go.SetActive(true);
                                    }
                                    else
                                    {
                                        go.SetActive(false);
                                    }
                                }
                            }
                        }
                    }

                }
            }
            else
            {
                removeChildObject(Element);
            }

            //obstacle
            if (cellModel.hasObstacle)
            {

                if (cellModel.obstacle.type == ObstacleType.None)
                {
                    removeChildObject(Obstacle);

                }
                else
                {
                    removeChildObject(Obstacle);
                    if (Obstacle.childCount < 1)
                    {
                        var res = cellModel.obstacle.GetResource();
                        var url = "Assets/Editor/Prefabs/Level/Obstacles/" + res + ".prefab";
                        addObject(Obstacle, url);

                    }
                    // Same hit-point rule as additions: children 0 to hp - 1 are shown and later
                    // ones hidden.
                    var hpTf = Obstacle.childCount > 0 ? Obstacle.GetChild(0) : null;
                    if (hpTf != null)
                    {
                        for (int i = 0; i < hpTf.childCount; i++)
                        {
                            if (i <= (cellModel.obstacle.hp - 1))
                            {
                                hpTf.GetChild(i).gameObject.SetActive(true);
                            }
                            else
                            {
                                hpTf.GetChild(i).gameObject.SetActive(false);
                            }
                        }
                    }
                }
            }
            else
            {
                removeChildObject(Obstacle);
            }

            //Collection
            if (cellModel.hasCollection)
            {

                if (cellModel.collection.type == CollectionType.None)
                {
                    removeChildObject(CollectionTF);

                }
                else
                {
                    removeChildObject(CollectionTF);
                    if (CollectionTF.childCount < 1)
                    {
                        var res = cellModel.collection.GetResource();
                        var url = "Assets/Editor/Prefabs/Level/Collections/" + res + ".prefab";
                        var go = addObject(CollectionTF, url);

                        if (go != null)
                        {
                            // A Left or Right collection has its spans swapped on x before it is
                            // turned 90 or 270 degrees, and y always takes half of the other span.
                            // The position ignores direction and shifts by colSpan / 2 - 0.5 on x
                            // and rowSpan / 2 - 0.5 on y, at z -0.5. Example: Up with colSpan 3
                            // and rowSpan 2 gives scale (3, 1, 1) and position (1, 0.5, -0.5).
                            if (cellModel.collection.direction == QuabeRex.Utils.Direction.Left || cellModel.collection.direction == QuabeRex.Utils.Direction.Right)
                            {
                                go.transform.localScale = new Vector3(cellModel.collection.rowSpan / 1.0f, cellModel.collection.colSpan / 2.0f, 1.0f);
                                go.transform.localPosition = new Vector3(cellModel.collection.colSpan / 2.0f - 0.5f, cellModel.collection.rowSpan / 2.0f - 0.5f, -0.5f);
                                
                            }
                            else
                            {
                                go.transform.localScale = new Vector3(cellModel.collection.colSpan / 1.0f, cellModel.collection.rowSpan / 2.0f, 1.0f);
                                go.transform.localPosition = new Vector3(cellModel.collection.colSpan / 2.0f - 0.5f, cellModel.collection.rowSpan / 2.0f - 0.5f, -0.5f);
                            }
                            // Up and any other value keep 0 degrees; Left turns to 90, Right to
                            // 270 and Down to 180, as a local z rotation.
                            var angle = 0;
                            if (cellModel.collection.direction == QuabeRex.Utils.Direction.Left)
                            {
                                angle = 90;

                            }
                            else if (cellModel.collection.direction == QuabeRex.Utils.Direction.Right)
                            {
                                angle = 270;
                            }
                            else if (cellModel.collection.direction == QuabeRex.Utils.Direction.Down)
                            {
                                angle = 180;
                            }
                            go.transform.localRotation = Quaternion.Euler(0, 0, angle);
                        }
                    }
                }
            }
            else
            {
                removeChildObject(CollectionTF);
            }

            //nozzle
            if (cellModel.hasNozzle)
            {
                // The nozzle is drawn on the Grid layer and rebuilt on every refresh. Its rotation
                // follows direction and its offset follows position, and the two are set
                // independently. Direction Up keeps 0 degrees, Left gives 90, Right -90 and Down
                // 180. Position moves it half a unit from the layer origin toward that side; for
                // example, Right gives (0.5, 0, 0).
                removeChildObject(Grid);
                var position = cellModel.nozzle.position;
                var direction = cellModel.nozzle.direction;
                var res = cellModel.nozzle.GetResource();
                var url = "Assets/Editor/Prefabs/Level/OutElements/" + res + ".prefab";
                var go = addObject(Grid, url);

                if (go != null)
                {
                    if (direction == QuabeRex.Utils.Direction.Left)
                    {
                        go.transform.localRotation = Quaternion.Euler(0, 0, 90);

                    }
                    else if (direction == QuabeRex.Utils.Direction.Right)
                    {
                        go.transform.localRotation = Quaternion.Euler(0, 0, -90);
                    }
                    else if (direction == QuabeRex.Utils.Direction.Up)
                    {
                        go.transform.localRotation = Quaternion.Euler(0, 0, 0);
                    }
                    else if (direction == QuabeRex.Utils.Direction.Down)
                    {
                        go.transform.localRotation = Quaternion.Euler(0, 0, 180);
                    }


                    if (position == QuabeRex.Utils.Direction.Left)
                    {
                        go.transform.localPosition = new Vector3(-0.5f, 0, 0);
                    }
                    else if (position == QuabeRex.Utils.Direction.Right)
                    {
                        go.transform.localPosition = new Vector3(0.5f, 0, 0);
                    }
                    else if (position == QuabeRex.Utils.Direction.Up)
                    {
                        go.transform.localPosition = new Vector3(0, 0.5f, 0);
                    }
                    else if (position == QuabeRex.Utils.Direction.Down)
                    {
                        go.transform.localPosition = new Vector3(0, -0.5f, 0);
                    }


                }
            }
            else
            {
                removeChildObject(Grid);
            }
            //conveyor
            if (cellModel.hasConveyor)
            {
                // The conveyor, road and dye rug layers are cleared and refilled on every refresh,
                // so their prefab follows the current config.
                removeChildObject(Conveyor);
                if (Conveyor.childCount < 1)
                {
                    var res = cellModel.conveyor.GetResource();
                    var url = "Assets/Editor/Prefabs/Level/Others/" + res + ".prefab";
                    addObject(Conveyor, url);
                }
            }
            else
            {
                removeChildObject(Conveyor);
            }

            //RoadNode
            if (cellModel.hasRoadNode)
            {
                removeChildObject(RoadNode);
                if (RoadNode.childCount < 1)
                {
                    // GetResource supplies both the prefab path under Others and the z rotation
                    // applied to the new object.
                    var resInfo = cellModel.roadNode.GetResource();
                    var url = "Assets/Editor/Prefabs/Level/Others/" + resInfo.path + ".prefab";
                    var go = addObject(RoadNode, url);
                    if (go != null)
                    {
                        go.transform.localRotation = Quaternion.Euler(0, 0, resInfo.rotation);
                    }
                }
            }
            else
            {
                removeChildObject(RoadNode);
            }


            // Any colour other than None shows the same DyeRug prefab; the colour does not pick
            // the prefab here.
            if (cellModel.dyeRugColor != ElementColor.None)
            {
                removeChildObject(DyeRug);
                if (DyeRug.childCount < 1)
                {
                    var url = "Assets/Editor/Prefabs/Level/Additions/DyeRug.prefab";
                    addObject(DyeRug, url);
                }
            }
            else
            {
                removeChildObject(DyeRug);
            }
        }



        private GameObject addObject(Transform parent, string url)
        {
            return null;
        }

        /// <summary>
        /// Detaches the child and then destroys it. It leaves the layer at once, which
        /// is what lets the childCount checks that follow see an empty layer.
        /// </summary>
        private void removeObject(Transform remove)
        {
            if (remove)
            {
                remove.SetParent(null);//断开父子关系后销毁该对象
                // Destroy is meant for play mode; outside it, in the editor, DestroyImmediate
                // removes the object at once.
                if (Application.isPlaying)
                {
                    Destroy(remove.gameObject);
                }
                else
                {
                    DestroyImmediate(remove.gameObject);
                }
            }
        }

        //刷新道路
        public void RefreshRoad()
        {
            // A null RoadNode means InitView has not found the layer, so nothing is drawn.
            // cellModel is not fetched here, so FreshView must have run first for the read below
            // to have a config.
            if (RoadNode == null)
            {
                return;
            }
            //RoadNode
            if (cellModel.hasRoadNode)
            {
                removeChildObject(RoadNode);
                if (RoadNode.childCount < 1)
                {
                    var resInfo = cellModel.roadNode.GetResource();
                    var url = "Assets/Editor/Prefabs/Level/Others/" + resInfo.path + ".prefab";
                    var go = addObject(RoadNode, url);
                    if (go != null)
                    {
                        go.transform.localRotation = Quaternion.Euler(0, 0, resInfo.rotation);
                    }
                }
            }
            else
            {
                removeChildObject(RoadNode);
            }
        }

        /// <summary>
        /// Walks children from last to first because each removeObject detaches its child, which
        /// shifts later indices down. A forward loop would skip every second child. parent must not
        /// be null.
        /// </summary>
        private void removeChildObject(Transform parent)
        {
            if (parent.childCount > 0)
            {
                for (int i = parent.childCount - 1; i >= 0; i--)
                {
                    removeObject(parent.GetChild(i));
                }
            }
        }
    }
}
