using System.Collections.Generic;

/// <summary>The map's pools of GameObjectPoolManager: one a map object, from MapObjectConfig.</summary>
public partial class GameObjectPoolManager
{
    partial void AddMapObjectConfigs(List<PoolObjConfig> configs)
    {
        if (MapObjectConfig.Current == null)
        {
            return;
        }
        foreach (PoolObjConfig conf in MapObjectConfig.Current.GetObjectPoolObjConfigs())
        {
            conf.place = PoolPlace.Map;
            configs.Add(conf);
        }
    }
}
