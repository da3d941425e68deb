// Stands in for Spine-Unity's SkeletonDataAsset: the asset that holds a skeleton's exported data.
// The exported files are not here, so it gives a SkeletonData that makes animations and skins as
// they are asked for (see SkeletonData).
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        SkeletonData _skeletonData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (_skeletonData == null)
            {
                _skeletonData = new SkeletonData(name);
            }
            return _skeletonData;
        }

        // The asset a component without one gets, as Unity's importer would have given it.
        internal static SkeletonDataAsset For(SkeletonDataAsset asset, Object owner)
        {
            if (asset != null)
            {
                return asset;
            }
            var blank = CreateInstance<SkeletonDataAsset>();
            blank.name = owner.name;
            return blank;
        }
    }
}
