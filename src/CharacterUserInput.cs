/*
 * Turns a click on an interactable into orders for the character: the behaviour queue is cleared,
 * then a walk to the clicked object and that object's first cutscene are queued.
 */
using UnityEngine;
using CinemaDirector;

[RequireComponent(typeof(BehaviourManager))]
[RequireComponent(typeof(CharacterMovement))]
public class CharacterUserInput : MonoBehaviour
{
    private BehaviourManager _behaviours;
    private CharacterMovement _movement;

    public void OnInteractableClick(GameObject obj)
    {        
        _behaviours.Clear();
        _behaviours.Add(new MoveBehaviour(obj.transform, _movement));

        var cp = obj.GetComponent<CutscenePoint>();
        // Requires obj to have a CutscenePoint with at least one cutscene; only the first one is
        // played.
        _behaviours.Add(new PlayCutsceneBahaviour(cp.Cutscenes[0]));
    }

    void Start()
    {
        _behaviours = GetComponent<BehaviourManager>();
        _movement = GetComponent<CharacterMovement>();
    }
}
