/*
 * Empty MonoBehaviour whose constructor, Start and Update do nothing.
 */
using UnityEngine;

public class CollectionController : MonoBehaviour {

    public CollectionController()
    {
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
