/*
 * Sets every renderer under this object, inactive ones included, to the fixed order once at Start.
 */
using UnityEngine;

public class OrderSetting : MonoBehaviour
{
    public int order;

    private void Start()
    {
        var rendererList = this.GetComponentsInChildren<Renderer>(true);
        for (int i = rendererList.Length - 1; i >= 0; i--)
        {
            rendererList[i].sortingOrder = order;
        }
    }
}
