/*
 * Places UI effect prefabs at grid positions. ShowUI converts a point from the current grid view's
 * local space to world space, instantiates the prefab under the given canvas rect, and sets the
 * position and uniform scale. It can schedule a pooled destroy and put text into the first child
 * Text. The new instance is returned, or null when no parent is given.
 */
using UnityEngine;
using UnityEngine.UI;

//为了把UIEff显示在Grid上面
public class LevelUIEffContainer : MonoBehaviour {
    public RectTransform canvasAboveGrid_50;
    public RectTransform canvasDefault_1;
    
    public GameObject ShowUI(string text, RectTransform parent, string path, Vector3 pos, float autoDestroyTime = -1, float localScale = 1){
        if(parent == null){
            MTDebug.LogError ("LevelUIEffContainer.ShowUI: parnet is null");
            return null; 
        }
		
        // The incoming pos is in the grid view's local coordinates; it becomes a world point here,
        // and z is then flattened to 0 below.
        pos = LevelController.Current.currGridView.transform.TransformPoint (pos);
		
        GameObject inst = AssetUtility.InstantiatePrefab(path);
        inst.transform.SetParent(parent);
        pos = new Vector3(pos.x, pos.y, 0);
        inst.transform.position = pos;
        inst.transform.localScale = new Vector3 (localScale, localScale, localScale);
		
        // The default of -1, or any value that is not positive, keeps the effect alive until the
        // caller removes it.
        if (autoDestroyTime > 0) {
            AssetUtility.PoolDestroy (inst, autoDestroyTime);
        }

        // Only the first Text found in the children receives the string.
        Text uiText = inst.GetComponentInChildren<Text> ();

        if(uiText != null){
            uiText.text = text;
        }
		
        return inst;
    }	
}
