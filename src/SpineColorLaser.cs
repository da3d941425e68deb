using UnityEngine;

/// <summary>
/// The laser a colour bomb shoots at each target: StartFly turns it toward the target (a local
/// position) and stretches it there at its speed; it returns how long the flight takes.
/// </summary>
public class SpineColorLaser : MonoBehaviour
{
    /// <summary>Cells a second.</summary>
    public float speed = 20f;

    private Vector3 _target;
    private float _flyTime;
    private float _time;
    private bool _flying;

    public float StartFly(Vector3 targetPos)
    {
        _target = targetPos;
        float distance = new Vector2(targetPos.x, targetPos.y).magnitude;
        _flyTime = speed > 0 ? distance / speed : 0f;
        _time = 0f;
        _flying = true;
        float angle = Mathf.Atan2(targetPos.y, targetPos.x) * Mathf.Rad2Deg;
        transform.localEulerAngles = new Vector3(0f, 0f, angle);
        SetLength(0f);
        return _flyTime;
    }

    void Update()
    {
        if (!_flying)
        {
            return;
        }
        _time += Time.deltaTime;
        float t = _flyTime > 0 ? Mathf.Clamp01(_time / _flyTime) : 1f;
        SetLength(t * new Vector2(_target.x, _target.y).magnitude);
        if (t >= 1f)
        {
            _flying = false;
        }
    }

    void SetLength(float length)
    {
        Vector3 scale = transform.localScale;
        transform.localScale = new Vector3(length, scale.y, scale.z);
    }
}
