/*
 * Each frame, sets the sorting order of the renderers under this object from the name of the
 * collider found by an upward raycast at its x and z position, plus orderOffset.
 */
using UnityEngine;

public class SetSortingOrder : MonoBehaviour
{
    Renderer[] RendererList;

    public int orderOffset;

    int[] primitiveSortingOrder;

    Collider CurrentOrderTag = null;

    void OnEnable()
    {
        if (primitiveSortingOrder == null)
        {
            InitRender();
        }

        UpdateSortingOrder();
    }
    
	void Start () 
    {
        InitRender();    
	}

    void Update()
    {
        UpdateSortingOrder();
    }

    public void UpdateSortingOrder()
    {
        RaycastHit info;
        var pos = transform.position;
        pos.y = 398f;
        Ray ray = new Ray(pos, Vector3.up);
        // Renderers change only when a different collider is hit and the last '_'-separated part
        // of its name parses as an integer. For example, Tag_7 with offset 1 gives 8. A miss or an
        // unparseable name leaves the current orders as they are.
        if (Physics.Raycast(ray, out info, 9f))
        {
            if (CurrentOrderTag != info.collider)
            {
                CurrentOrderTag = info.collider;
                int order = 0;
                var orderStrs = CurrentOrderTag.name.Split('_');
                string orderStr = orderStrs.Length >= 1 ? orderStrs[orderStrs.Length - 1] : "null";
                if (int.TryParse(orderStr, out order))
                {
                    for (int i = RendererList.Length - 1; i >= 0; i--)
                    {
                        // Skips renderers destroyed since InitRender collected them.
                        if (RendererList[i] != null)
                        {
                            RendererList[i].sortingOrder = order + orderOffset;
                        }
                    }
                }
            }
        }
    }

    void InitRender()
    {
        RendererList = this.GetComponentsInChildren<Renderer>(true);
        primitiveSortingOrder = new int[RendererList.Length];
        for (int i = RendererList.Length - 1; i >= 0; i--)
        {
            primitiveSortingOrder[i] = RendererList[i].sortingOrder;
        }
    }
}
