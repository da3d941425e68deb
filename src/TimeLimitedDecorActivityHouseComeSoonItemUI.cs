/*
 * Loads the fixed coming-soon mood texture into its RawImage when the list item awakes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TimeLimitedDecorActivityHouseComeSoonItemUI : MonoBehaviour
{
    [SerializeField]
    private RawImage _imageComeSoon;


    void Awake()
    {
        Texture tex = QuabeRex.Singleton<AssetBundleManager>.Instance.LoadAsset<Texture>(
            "Assets/Art/AbResources/Activity/TimeLimitedRoomDecor/moodtexture/TimeLimited_Commingsoon.png");
        // If the load fails, the image keeps whatever texture the prefab assigned.
        if (tex != null)
        {
            _imageComeSoon.texture = tex;
        }
    }
}
