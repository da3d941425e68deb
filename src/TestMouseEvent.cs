/*
 * Logs this object's name when the mouse is pressed and released over its collider.
 */
using UnityEngine;

public class TestMouseEvent : MonoBehaviour
{
    void Start ()
    {
	}

    private void OnMouseUpAsButton()
    {
        Debug.Log("mouse click: " + gameObject.name);
	}
}
