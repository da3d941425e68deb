/*
 * Shows a randomly chosen duck prefab on the map, created lazily the first time the item becomes
 * visible.
 */
using UnityEngine;
using QuabeRex;
using QuabeRex.Utils;
using QuabeRex.Actions;

public class FindDucksMapItem : MonoBehaviour
{
    public Transform spineParent;

    private const string MapDuckPrefabPath = "Assets/Art/AbResources/Activity/DailyEventFindingDucks/MapDuck_{0}.prefab";



    private GameObject _houseDuckSpine;


    private GameObject _islandDuckSpine;


    [ContextMenu("自动挂载引用")]
    public void AutoFindDuckChild()
    {
        // Editor menu helper that points spineParent at the child Point/0.
        spineParent = transform.Find("Point/0");
    }

    public void SetVisiable(bool isVisable)
    {
        var user = Singleton<GameManager>.Instance.User;
        // The duck is shown only on the current top map; any other map forces it hidden.
        if (user.CurrentTopMap() != user.CurrentMap)
        {
            isVisable = false;
        }
        gameObject.SetActive(isVisable);

        // Created once, and later calls reuse it.
        if (isVisable && _houseDuckSpine == null)
        {
            _houseDuckSpine = CreateMapDuck(spineParent);
        }
    }

    GameObject CreateMapDuck(Transform duckParent)
    {
        int type = MTRandom.GetRandomInt(0, 1);
        // The random type fills the {0} slot; for example, type 1 loads MapDuck_1.prefab.
        GameObject duckObj = AssetUtility.InstantiatePrefab(string.Format(MapDuckPrefabPath, type));

        TransformUtil.AddChild(duckParent, duckObj.transform, false);
        duckObj.transform.localPosition = Vector3.zero;
        duckObj.transform.localRotation = Quaternion.Euler(0, 0, 0);
        int isCreateInHouse = MTRandom.GetRandomInt(0, 1);
        if (isCreateInHouse == 1)
        {
            // A second roll of 1 mirrors the duck by negating its x scale.
            duckObj.transform.localScale = new Vector3(-duckObj.transform.localScale.x, duckObj.transform.localScale.y, duckObj.transform.localScale.z);
        }

        return duckObj;
    }
}
