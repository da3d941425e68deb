using UnityEngine;

/// <summary>
/// The ray of a colour bomb's laser: Progress (0 to 1) is how much of it, from its start to its
/// end, shows; the ray's object is stretched along its length to match.
/// </summary>
public class LaserRay : MonoBehaviour
{
    private float _progress;

    public float Progress
    {
        get { return _progress; }
        set
        {
            _progress = Mathf.Clamp01(value);
            Vector3 scale = transform.localScale;
            transform.localScale = new Vector3(_progress, scale.y, scale.z);
        }
    }
}
