using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Small helpers of the drama events (TALBELOR).
/// </summary>
public static class ECUtility
{
    private const float SAMPLE_DISTANCE = 20f;

    /// <summary>
    /// The height of the walkable ground under a point: the nearest navigation mesh point within
    /// reach, else what a ray cast down hits, else the point's own height.
    /// </summary>
    public static float GetNavMeshHeight(Vector3 position)
    {
        NavMeshHit navHit;
        if (NavMesh.SamplePosition(position, out navHit, SAMPLE_DISTANCE, -1))
        {
            return navHit.position.y;
        }
        RaycastHit rayHit;
        if (Physics.Raycast(new Ray(position, Vector3.down), out rayHit))
        {
            return rayHit.point.y;
        }
        return position.y;
    }
}
