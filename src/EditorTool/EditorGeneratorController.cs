/*
 * Holds the editor's level-wide drop settings: one weight per color and a list of drop cells,
 * loaded from and saved to the same "colorWeight" and "dropController" JSON keys. Init must run
 * before AddNode or DeleteNode because both lists start null. Parse calls Init(true) itself, so it
 * replaces whatever was there before.
 */
using UnityEngine;
using QuabeRex.Utils;
using System.Collections.Generic;

namespace EditorTool
{
    public class EditorGeneratorController
    {
        /// <summary>
        /// Index j lines up with the j-th entry of the "colorWeight" JSON list.
        /// </summary>
        public List<int> levelColorWeight;
        public List<EditorGeneratorControllerCell> dropCells;

        public EditorGeneratorController()
        {
        }

        public void Init(bool reset = false)
        {
            if (reset)
            {
                dropCells = null;
                levelColorWeight = null;
            }
            if (levelColorWeight == null)
            {
                levelColorWeight = new List<int>();
                // The count leaves out one enum name, so with seven ElementColor names the list
                // gets six weights, each starting at 1000.
                int count = System.Enum.GetNames(typeof(ElementColor)).Length - 1;
                for (int i = 0; i < count; i++)
                {
                    levelColorWeight.Add(1000);
                }
            }
            if (dropCells == null)
            {
                dropCells = new List<EditorGeneratorControllerCell>();
            }
        }

        public void AddNode()
        {
            EditorGeneratorControllerCell newNode = new EditorGeneratorControllerCell();
            // New cells start as Jelly; their other settings keep the cell constructor's defaults.
            newNode.type = ElementType.Jelly;
            dropCells.Add(newNode);
        }

        public void DeleteNode(int index)
        {
            dropCells.RemoveAt(index);
        }

        public void Parse(Dictionary<string, MTJSONObject> json)
        {
            Init(true);
            if (json.ContainsKey("colorWeight"))
            {
                List<MTJSONObject> wl = json["colorWeight"].list;
                // Copying only the overlap keeps the list at its enum-derived size: extra JSON
                // weights are ignored and missing ones stay at 1000.
                int minnum = Mathf.Min(wl.Count, levelColorWeight.Count);
                for (int j = 0; j < minnum; j++)
                {
                    levelColorWeight[j] = wl[j].i;
                }
            }
            if (json.ContainsKey("dropController"))
            {
                List<MTJSONObject> cl = json["dropController"].list;
                for (int i = 0; i < cl.Count; i++)
                {
                    dropCells.Add(new EditorGeneratorControllerCell(cl[i].dict));
                }
            }
        }

        public MTJSONObject GetJsonData()
        {
            MTJSONObject json = MTJSONObject.CreateDict();

            // Each key is written only for a non-null list, so output taken before Init has
            // neither key.
            if (levelColorWeight != null)
            {
                MTJSONObject weightList = MTJSONObject.CreateList();
                json.Add("colorWeight", weightList);
                for (int i = 0; i < levelColorWeight.Count; i++)
                {
                    weightList.Add(levelColorWeight[i]);
                }
            }

            if (dropCells != null)
            {
                MTJSONObject list = MTJSONObject.CreateList();
                json.Add("dropController", list);
                for (int i = 0; i < dropCells.Count; i++)
                {
                    list.Add(dropCells[i].GetJsonData());
                }
            }
            return json;
        }
    }
}
