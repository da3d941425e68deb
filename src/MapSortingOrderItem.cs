/*
 * Base for map objects that take their sorting order from a tag collider found by an upward
 * raycast; subclasses supply the probe position and apply the order.
 */
using UnityEngine;

public class MapSortingOrderItem : MonoBehaviour
{
    public int orderOffset;

    Collider _currentOrderTag = null;

    int _currentOrder = 0;

    public virtual void SetOrder(int order)
    {

    }

    public virtual Vector3 CheckPositon()
    {
        return Vector3.zero;
    }

    public void UpdateOrder()
    {
        this.SetOrder(this.CurrOrder());
    }

    /// <summary>
    /// Casts upward from height 398 at the probe's x and z for up to 9 units and parses the last
    /// '_'-separated part of the hit collider's name. For example, Tag_12 with orderOffset 2 gives
    /// 14. A miss or an unparseable name gives 0 before the offset, and a name is parsed again only
    /// when the hit collider changes.
    /// </summary>
    public int CurrOrder()
    {
        var pos = CheckPositon();
        pos.y = 398f;
        Ray ray = new Ray(pos, Vector3.up);
        RaycastHit info;
        
        if (Physics.Raycast(ray, out info, 9f))
        {
            if(_currentOrderTag != info.collider)
            {
                _currentOrderTag = info.collider;
                var orderStrs = _currentOrderTag.name.Split('_');
                string orderStr = orderStrs.Length >= 1 ? orderStrs[orderStrs.Length - 1] : "null";
                int.TryParse(orderStr, out _currentOrder);
            }
        }
        else
        {
            _currentOrder = 0;
        }

        return _currentOrder + orderOffset;
    }
}
