// Stands in for Spine-Unity's SkeletonDataAsset: the asset that holds a skeleton's exported data
// (skeletonJSON, the exported JSON as a TextAsset; a prefab names the asset by its resource path, a
// <path>.asset file). Its SkeletonData is read from that JSON (SkeletonJson); an asset without one
// (a component given no asset) gives a SkeletonData that makes animations and skins as they are
// asked for (see SkeletonData).
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonDataAsset : ScriptableObject
    {
        public TextAsset skeletonJSON;

        SkeletonData _skeletonData;

        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (_skeletonData == null)
            {
                _skeletonData = skeletonJSON == null ? new SkeletonData(name) : new SkeletonJson().ReadSkeletonData(name, skeletonJSON.text);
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
