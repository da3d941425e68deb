/*
 * Idle behaviour for a character. Whenever its BehaviourManager queue is empty, it picks a random
 * tagged cutscene point within ScanRadius and queues a walk there followed by one of that point's
 * cutscenes. Both components are fetched in Start, and CharacterMovement is shared with each
 * queued MoveBehaviour.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(BehaviourManager))]
[RequireComponent(typeof(CharacterMovement))]
public class CharacterAI : MonoBehaviour
{
    public float ScanRadius;
    
    private BehaviourManager _behaviours;
    private CharacterMovement _movement;

    void Start()
    {
        _behaviours = GetComponent<BehaviourManager>();
        _movement = GetComponent<CharacterMovement>();
    }

    void Update()
    {
        // Thinks only when nothing is queued, so no new choice is made while queued behaviours
        // remain.
        if (_behaviours.IsEmpty())
        {
            Think();
        }
    }

    /// <summary>
    /// Picks a random cutscene point within ScanRadius and queues a walk there followed by its
    /// cutscene; with no points in range, or a point with no cutscenes, nothing is queued this
    /// frame.
    /// </summary>
    private void Think()
    {
        var points = GetNearbyPoints();
        if (points.Count == 0) return;
        var point = points[UnityEngine.Random.Range(0, points.Count)];
        var cp = point.GetComponent<CutscenePoint>();
        if (cp.Cutscenes.Count == 0) return;
        var index = UnityEngine.Random.Range(0, cp.Cutscenes.Count);
        var cutscene = cp.Cutscenes[index];
        
        _behaviours.Add(new MoveBehaviour(point.transform, _movement));
        _behaviours.Add(new PlayCutsceneBahaviour(cutscene));
    }

    private List<GameObject> GetNearbyPoints()
    {
        // The search runs on every call, so points added or removed at runtime are picked up.
        var points = GameObject.FindGameObjectsWithTag("CutscenePoint");
        var origin = transform.position;
        // Compares squared distances to avoid a square root. With ScanRadius 10, a point 9 units
        // away (81 < 100) is kept, while one at exactly 10 is not.
        var scnarRaius = ScanRadius * ScanRadius;
        List<GameObject> nearbyPoints = new List<GameObject>();

        foreach (var point in points)
        {
            var diff = point.transform.position - origin;
            var dist = diff.sqrMagnitude;
            if (dist < scnarRaius)
            {
                nearbyPoints.Add(point);
            }
        }

        return nearbyPoints;
    }
}
