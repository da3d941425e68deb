/*
 * Each frame, it spins its transform's local Euler angles by a per-axis speed in degrees per
 * second, scaled by the frame time.
 */
using UnityEngine;

public class AutoRotate : MonoBehaviour
{
    [SerializeField]
    private Vector3 _speed;

    void Update()
    {
        var euler = transform.localEulerAngles;
        euler.x += Time.deltaTime * _speed.x;
        euler.y += Time.deltaTime * _speed.y;
        euler.z += Time.deltaTime * _speed.z;

        transform.localEulerAngles = euler;
    }
}
