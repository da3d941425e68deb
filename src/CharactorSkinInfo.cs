/*
 * Holds a character's mesh and material; the editor context-menu action copies both from the
 * assigned SkinnedMeshRenderer and does nothing when none is assigned.
 */
using UnityEngine;

public class CharactorSkinInfo : MonoBehaviour {
    public Mesh CharactorMesh;
    public Material CharactorMaterial;
    public SkinnedMeshRenderer smr;

    void Start() {

    }
    #region 编辑器操作
    [ContextMenu("自动查找")]
    void autoFind() {
        if (smr == null)
        {
            return;
        }
        CharactorMesh = smr.sharedMesh;
        CharactorMaterial = smr.sharedMaterial;
    }
    #endregion
}
