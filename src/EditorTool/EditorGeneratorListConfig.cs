/*
 * Collects the editor's generator settings for a level: a list of generator configs with their
 * ids, the level-wide drop controller, and fish-finder, item-generator and initial-unmatch
 * configs. Init or Reset builds defaults, Parse and ParseList rebuild from JSON or runtime
 * configs, and the Parse* setters swap in single sections. GetJsonData writes everything back as
 * one dictionary. AddNode, ParseList, Parse and FreshIds all build generatorIds to mirror
 * generators, with an extra -1 at the front.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using System;
using QuabeRex.Utils;

namespace EditorTool
{
    public class EditorGeneratorListConfig : MonoBehaviour
    {
        [HideInInspector]
        public List<EditorGeneratorConfig> generators;
        /// <summary>
        /// Begins with -1; after FreshIds, generatorIds[i + 1] holds generators[i].generatorId.
        /// </summary>
        [HideInInspector]
        public List<int> generatorIds;

        [HideInInspector]
        public EditorGeneratorController levelGenerator;
        [HideInInspector]
        public FishTargetFinderConfig fishTargetFinder;
        [HideInInspector]
        public ItemGeneratorManagerConfig itemGenerateManager;
        [HideInInspector]
        public InitUnmatchConfig initUnmatchConf;

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset. It builds fresh
        /// sections but leaves generators null, so the next Init or Parse rebuilds every section
        /// again.
        /// </summary>
        public void Reset()
        {
            generators = null;
            generatorIds = new List<int>();
            generatorIds.Add(-1);
            levelGenerator = new EditorGeneratorController();
            levelGenerator.Init(false);
            fishTargetFinder = new FishTargetFinderConfig();
            itemGenerateManager = new ItemGeneratorManagerConfig(null);
            initUnmatchConf = new InitUnmatchConfig(null);
        }

        public void Init()
        {
            // A null generator list triggers a full default build that also replaces every other
            // section. A non-null list leaves everything as it is.
            if (generators == null)
            {
                generators = new List<EditorGeneratorConfig>();
                generatorIds = new List<int>();
                generatorIds.Add(-1);
                levelGenerator = new EditorGeneratorController();
                levelGenerator.Init(false);
                fishTargetFinder = new FishTargetFinderConfig();
                itemGenerateManager = new ItemGeneratorManagerConfig(null);
                initUnmatchConf = new InitUnmatchConfig(null);
            }
        }

        public void AddNode()
        {
            EditorGeneratorConfig newNode = new EditorGeneratorConfig();
            newNode.Init(false);
            generators.Add(newNode);

            // The loop also visits the new node, and starting at 1 keeps every id at 1 or above.
            // Example: with existing ids 1 and 3 and a new node starting below 4, the new node
            // gets id 4.
            int maxId = 1;
            for (int i = 0; i < generators.Count; i++)
            {
                maxId = Math.Max(maxId, generators[i].generatorId + 1);
            }
            newNode.generatorId = maxId;
            generatorIds.Add(newNode.generatorId);
        }

        public void DeleteNode(int index)
        {
            generators.RemoveAt(index);
            generatorIds.RemoveAt(index);
        }

        public void FreshIds()
        {
            // Rebuilds the id list from scratch, restoring the leading -1 and following the
            // current order of generators.
            generatorIds = new List<int>();
            generatorIds.Add(-1);
            for (int i = 0; i < generators.Count; i++)
            {
                EditorGeneratorConfig gcf = generators[i];
                generatorIds.Add(gcf.generatorId);
            }
        }

        public void ParseList(List<GeneratorConfig> gList)
        {
            // Nulling generators forces Init to rebuild, so earlier generators and all other
            // sections are discarded before loading.
            generators = null;
            Init();
            if (gList != null)
            {
                for (int i = 0; i < gList.Count; i++)
                {
                    EditorGeneratorConfig generatorConfig = new EditorGeneratorConfig();
                    // Each runtime config is converted through its JSON form, so the editor copy
                    // is built by the same Parse as file data.
                    generatorConfig.Parse(gList[i].GetJsonData().dict);
                    generators.Add(generatorConfig);
                    generatorIds.Add(generatorConfig.generatorId);
                }
            }
        }

        public void ParseLevelGenerator(LevelGenerateWeightConfig gList)
        {
            // Only this section is replaced. A null argument leaves the current controller in
            // place, and the three setters below behave the same way.
            if (gList != null)
            {
                levelGenerator = new EditorGeneratorController();
                levelGenerator.Parse(gList.GetJsonData().dict);
            }
        }

        public void ParseFishFinder(FishTargetFinderConfig conf)
        {
            if (conf != null)
            {
                fishTargetFinder = conf;
            }
        }

        public void ParseItemGeneratorManager(ItemGeneratorManagerConfig conf)
        {
            if (conf != null)
            {
                itemGenerateManager = conf;
            }
        }

        public void ParseInitUnmatcher(InitUnmatchConfig conf)
        {
            if (conf != null)
            {
                initUnmatchConf = conf;
            }
        }

        public void Parse(Dictionary<string, MTJSONObject> json)
        {
            generators = null;
            Init();
            // Only "generators" and "levelGenerator" are read here. The fish-finder,
            // item-generator and initial-unmatch sections keep Init's defaults unless they are set
            // through their Parse* methods.
            if (json != null && json.ContainsKey("generators"))
            {
                List<MTJSONObject> gList = json["generators"].list;
                if (gList != null)
                {
                    for (int i = 0; i < gList.Count; i++)
                    {
                        EditorGeneratorConfig generatorConfig = new EditorGeneratorConfig();
                        generatorConfig.Parse(gList[i].dict);
                        generators.Add(generatorConfig);
                        generatorIds.Add(generatorConfig.generatorId);
                    }
                }
            }
            if (json != null && json.ContainsKey("levelGenerator"))
            {
                // Reuses the controller Init just built; its Parse resets it before loading.
                levelGenerator.Parse(json["levelGenerator"].dict);
            }
        }

        public MTJSONObject GetJsonData()
        {
            MTJSONObject json = MTJSONObject.CreateDict();
            MTJSONObject list = MTJSONObject.CreateList();
            // "generators" is always written, as an empty list when there are none. The other
            // sections are written only when they are non-null.
            json.Add("generators", list);
            if (generators != null)
            {
                for (int i = 0; i < generators.Count; i++)
                {
                    list.Add(generators[i].GetJsonData());
                }
            }
            if (levelGenerator != null)
            {
                json.Add("levelGenerator", levelGenerator.GetJsonData());
            }
            if (fishTargetFinder != null)
            {
                json.Add("fishTargetFinder", fishTargetFinder.GetJsonData());
            }
            if (itemGenerateManager != null)
            {
                json.Add("itemGeneratorManager", itemGenerateManager.GetJsonData());
            }
            if (initUnmatchConf != null)
            {
                json.Add("initUnmatch", initUnmatchConf.GetJsonData());
            }
            return json;
        }
    }
}
