/// <summary>
/// On click, plays the item's click animation if it has one and its click sound, queues its click
/// point as the next point, then runs the base handler.
/// </summary>
public class MapClickObject : MapObject
{
    public override void OnClick()
    {
        MapObjectItem item = MapObjectItem;
        if (item.clickAnim.Length > 0)
        {
            PlayAnim(item.clickAnim);
        }

        SoundManager.Instance.PlaySound(item.clickSound);

        MapPoint mapPoint = MapManager.Current.GetPoint(item.clickPointId);

        if (mapPoint != null)
        {
            MapManager.Current.NextPoints = mapPoint;
        }

        base.OnClick();
    }
}
