/*
 * Holds horizontal and vertical offsets for three screen shapes and adds a blend of them to the
 * corner's current local position. A percentage of 0 yields the design offset, and 1 yields the
 * longest or shortest offset.
 */
using UnityEngine;

public class LevelBgCorner : MonoBehaviour {
    public float offsetLongestDeviceHor;
    public float offsetShortestDeviceHor;
    public float offsetDesignDeviceHor;

    public float offsetLongestDeviceVer;
    public float offsetShortestDeviceVer;
    public float offsetDesignDeviceVer;

    /// <summary>
    /// Adds to the position rather than setting it, so the caller must reset the position first, as
    /// the adapter does, or offsets stack up.
    /// </summary>
    public void ApplyOffsetBaseLongest(float percentage) {
        transform.localPosition += new Vector3(Mathf.Lerp(offsetDesignDeviceHor, offsetLongestDeviceHor, percentage),
            Mathf.Lerp(offsetDesignDeviceVer, offsetLongestDeviceVer, percentage),
            0);
    }

    public void ApplyOffsetBaseShortest(float percentage) {
        transform.localPosition += new Vector3(Mathf.Lerp(offsetDesignDeviceHor, offsetShortestDeviceHor, percentage),
            Mathf.Lerp(offsetDesignDeviceVer, offsetShortestDeviceVer, percentage),
            0);
    }
}
