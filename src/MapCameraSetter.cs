/*
 * A MonoBehaviour component whose Start and Update hooks contain no code.
 */
using UnityEngine;

public class MapCameraSetter : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
