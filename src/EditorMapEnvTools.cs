/*
 * Assigns sorting orders to renderers under an environment object by walking its hierarchy
 * depth-first. Each node gets at most one order, chosen by the first component found: a skinned
 * mesh, then a Spine skeleton, then a SortingGroup, then a plain SpriteRenderer. Plain sprites
 * share one order per texture through the static picOrder table, which persists across setEnvOrder
 * calls.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine.Unity;

public class EditorMapEnvTools
{

    static string[] treeNames = new string[] { "Pine", "Pine_2", "Witherbark1", "Witherbark2", "DoorwayTree", "Door3", "" };

    static string[] mapObjNames = new string[] { "", "" };
    static int orderUnderSpine = 20001;
    static int orderSpine = 20100; //spine
    static int orderUpSpine = 20200; //spine之上贴图（不遮挡猫）
    static int orderCommon = 20300; //common
    static int orderSkin = 20400;//变身
    static Dictionary<string, int> picOrder = new Dictionary<string, int>();
    public static void setEnvOrder(GameObject hopEnv) {
        printOrder(hopEnv.transform);
    }
    static void printOrder(Transform tran)
    {
        //设置变身排序
        SkinnedMeshRenderer meshRender = tran.GetComponent<SkinnedMeshRenderer>();
        if (meshRender != null)
        {
            meshRender.sortingOrder = orderSkin;
        }
        else
        {
			//设置spineController排序
            SkeletonAnimation skeleton = tran.GetComponent<SkeletonAnimation>();
            if (skeleton != null)
            {
                Renderer renderer = skeleton.GetComponent<Renderer>();
                renderer.sortingOrder = orderSpine;
            }
            else
            {
				//设置sortingGroup排序（spine下面遮挡猫的）
                UnityEngine.Rendering.SortingGroup sortingGroup = tran.GetComponent<UnityEngine.Rendering.SortingGroup>();
                if (sortingGroup != null) {
                    sortingGroup.sortingOrder = orderUnderSpine;
                }
                else {
                    //普通贴图，设置draw call顺序
                    SpriteRenderer render = tran.GetComponent<SpriteRenderer>();
                    // Sprites with no sprite or a negative order are left alone. Sprites whose
                    // texture name contains "hopenv_common" get the common order and are hidden.
                    // All other sprites get 30000 plus the table size when their texture is first
                    // seen, so textures a, b, a get 30000, 30001, 30000.
                    if (render != null && render.sprite != null && render.sortingOrder >= 0)
                    {
                        
                        if (render.sprite.texture.name.Contains("hopenv_common"))
                        {
                            render.sortingOrder = orderCommon;
                            render.gameObject.SetActive(false);
                        }
                        else {
                            string textureName = render.sprite.texture.name;
                            if (picOrder.ContainsKey(textureName))
                            {
                                render.sortingOrder = picOrder[textureName];
                            }
                            else{
                                picOrder.Add(textureName, 30000 + picOrder.Count);
                                render.sortingOrder = picOrder[textureName];
                            }
                        }
                    }
                }
            }
        }
        // Children are visited even when this node was matched or hidden.
        for (int i = 0; i < tran.childCount; i++)
        {
            printOrder(tran.GetChild(i));
        }
    }

    /// <summary>
    /// Builds a slash-joined path from target up to, but not including, an ancestor named HopEnv.
    /// For HopEnv/A/B, starting at B with no name, it returns "A/B/".
    /// </summary>
    static string GetPath(Transform target, string name = null)
    {
        if (target == null || target.name == "HopEnv")
        {
            return name;
        }
        name = target.name + "/" + name;
        return GetPath(target.parent, name);
    }
}
