using UnityEngine;
using System.Text.RegularExpressions;

namespace CinemaDirector
{
    public class TransformItem : MonoBehaviour
    {
        public static string TransformItemLoadedGO = "Event_TransformItem_LoadedGameObject";

        // item path generated from inspector.
        public string itemName;

        // The actual item acquired by running cutscenes.
        [HideInInspector]
        public Transform item;

        /// <summary>
        /// Gets or sets the item.
        /// </summary>
        /// <value>
        /// The item.
        /// </value>
        public Transform Item
        {
            get { return item; }
            set { item = value; }
        }

        public void Init(Cutscene cutscene)
        {
            // The item is resolved only once and an existing one is kept.
            if (null == item)
            {
                UpdateItem(cutscene);
            }
        }

        void OnDestroy()
        {
            if (null != item)
            {
                var charactorSlice = item.GetComponent<CharactorSlice>();
                var dontDestroyTransformItem = item.GetComponent<DontDestroyTransformItem>();
                // Any item with a character slice is destroyed with this component unless it is
                // marked to be kept.
                if (null != charactorSlice && null == dontDestroyTransformItem)
                {
                    Destroy(charactorSlice.gameObject);
                }
            }
        }

        /// <summary>
        /// Tries to get the actual item attached to this TransformItem
        /// </summary>
        public void UpdateItem(Cutscene cutscene)
        {
            if (0 < itemName.Length)
            {
                //cutscene instantiated object.
                GameObject go = null;

                //fix for chapter in hierarchy.
                string adjustedItemName = itemName;

                //different chapter has different root , which means itemName had different value in different run time.
                for (Transform root = cutscene.Root; null != root; root = root.parent)
                {
                    // Walks from the cutscene root up to the scene top, prepending each name. For
                    // example, itemName "C3/Body" under root "Chapter1", whose parent is "Scene",
                    // becomes "Scene/Chapter1/C3/Body".
                    adjustedItemName = root.name + "/" + adjustedItemName;
                }

                //charactorSlice lazy loading, need to load others characltor if some one miss if we are in charactor event selection.
                CheckLackCharactor(adjustedItemName);

                //try to load item.
                go = TryLoadGameObject(adjustedItemName);

                if (null == go)
                {
                    // On failure, item is left unchanged.
                    MTDebug.LogError(string.Concat("[TransformItem]UpdateItem: cutscene = ", cutscene.name, ", itemName = ", itemName, ", root = ", cutscene.Root));
                }
                else
                {
                    item = go.transform;
                }
            }
        }

        void CheckLackCharactor(string hierarchyPath)
        {
            //pattern: HopEnv/Charactors/C(\d+)/
            var regex = new Regex(@"HopEnv/Charactors/C(\d+)/+.");
            var match = regex.Match(hierarchyPath);

            if (match.Success)
            {
                var charactorId = match.Groups[1].Value;
                int cId = int.Parse(charactorId);

                // Loads only the character root. For example, "HopEnv/Charactors/C12/Head" loads
                // "HopEnv/Charactors/C12". Parsing drops leading zeros, so "C007" gives "C7".
                var hierarchy = "HopEnv/Charactors/C" + cId;
                TryLoadGameObject(hierarchy);
            }
        }

        /// <summary>
        /// Try find GameObject by item name, if can not find, then to load it.
        /// </summary>
        /// <returns>null if failed</returns>
        /// <param name="itemName"></param>
        GameObject TryLoadGameObject(string itemName)
        {
            //charactors are under a charactor slice, so "Find" need "/" befor itemName.
            GameObject go = GameObject.Find("/" + itemName);

            if (null == go)
            {
                //using prefab directly.
                go = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/" + itemName + ".prefab", true, true, true);

                if (null != go)
                {
                    SetTransform(itemName, go);

                    //send event to charactor, for better performance.
                    QuabeRex.EventManager.ExecuteEvent(TransformItemLoadedGO, go);
                }
            }
            return go;
        }

        void SetTransform(string itemName, GameObject itemObj)
        {
            //remove the suffix added on instantiation.
            itemObj.name = itemObj.name.Replace("(Clone)", string.Empty);

            // The name equals the whole path only for a top-level object, which stays at the scene
            // root.
            if (itemName == itemObj.name)
            {
                return;
            }

            //if item had parent, set transform based on parent .
            //+1 for "/".
            var parentName = itemName.Substring(0, itemName.Length - (itemObj.name.Length + 1));

            GameObject parentGO = GameObject.Find("/" + parentName);

            if (null == parentGO)
            {
                MTDebug.LogError("[TransformItem]SetTransform parentGO == null! itemName = " + itemName + ", itemObj.name = " + itemObj.name);
                return;
            }

            var pos = itemObj.transform.position;
            var rot = itemObj.transform.localRotation;
            var localScale = itemObj.transform.localScale;

            // Assigning the parent keeps the world transform, so the prefab's own values are
            // applied again below as local values under the parent.
            itemObj.transform.parent = parentGO.transform;

            itemObj.transform.localPosition = pos;
            itemObj.transform.localRotation = rot;
            itemObj.transform.localScale = localScale;
        }

        public void UpdatePath()
        {
        }

        /// <summary>
        /// Gets the cutscene.
        /// </summary>
        /// <value>
        /// The cutscene.
        /// </value>
        public Cutscene Cutscene
        {
            get
            {
                Transform parent = this.transform;
                // The search starts at this object itself and returns null if no ancestor has a
                // Cutscene.
                while (null != parent)
                {
                    Cutscene cs = parent.GetComponent<Cutscene>();
                    if (null == cs)
                    {
                        parent = parent.parent;
                    }
                    else
                    {
                        return cs;
                    }
                }
                return null;
            }
        }
    }
}
