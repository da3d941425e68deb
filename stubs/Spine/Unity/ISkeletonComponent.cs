// Stands in for Spine-Unity's component interfaces: ISkeletonComponent (a component with a
// skeleton and its data asset) and IAnimationStateComponent (one with an AnimationState).
namespace Spine.Unity
{
    public interface ISkeletonComponent
    {
        SkeletonDataAsset SkeletonDataAsset { get; }

        Skeleton Skeleton { get; }
    }

    public interface IAnimationStateComponent
    {
        AnimationState AnimationState { get; }
    }
}
