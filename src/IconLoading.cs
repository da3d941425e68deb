/*
 * Spins its transform clockwise at speed degrees per second, with the angle taken directly from
 * time since level load.
 */
using UnityEngine;

public class IconLoading : MonoBehaviour
{
    public float speed = 360;
    float _passedTime = 0;
    Transform _trans;

    void Awake()
    {
        _trans = transform;
    }

    void Update()
    {
        _trans.localRotation = Quaternion.AngleAxis(speed * Time.timeSinceLevelLoad, -Vector3.forward);
    }
}
