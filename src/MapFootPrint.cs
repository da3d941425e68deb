/*
 * Spawns a footprint copy each time a foot lifts off the ground, and destroys each copy after a
 * set time. Awake records how high each foot starts above footReference. Step first removes
 * expired prints, then checks every left and right foot. SetSkin decides whether spawning happens
 * at all.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapFootPrint : MapObject
{
    public Transform footReference;
    public Transform[] lFoots, rFoots;
    public GameObject lFootPrint;
    public bool[] actives;

    public float footPrintStandTimeLength;
    public int minActiveIndex = -1;

    private bool _active;

    private Dictionary<Transform, float> _footHDistances = new Dictionary<Transform, float>();
    private Dictionary<Transform, bool> _lastFootAtGround = new Dictionary<Transform, bool>();
    private Dictionary<GameObject, float> _footPrints = new Dictionary<GameObject, float>();
    private HashSet<GameObject> _expiredPrints = new HashSet<GameObject>();

    public override void SetSkin(int index)
    {
        // actives is indexed relative to minActiveIndex, so with the default -1, skin 0 reads
        // actives[1].
        _active = actives[index - minActiveIndex];

        base.SetSkin(index);
    }

    public override void Step()
    {
        float currTime = Time.unscaledTime;

        // Expired prints are collected first, because removing entries from _footPrints while
        // enumerating it would throw.
        _expiredPrints.Clear();
        foreach (KeyValuePair<GameObject, float> pair in _footPrints)
        {
            if (currTime - pair.Value >= footPrintStandTimeLength)
            {
                _expiredPrints.Add(pair.Key);
            }
        }
        foreach (GameObject obj in _expiredPrints)
        {
            _footPrints.Remove(obj);
            Destroy(obj);
        }

        float ref_y = footReference.position.y;
        foreach (Transform t in lFoots)
        {
            CheckGenerateFootPrint(t, true, ref_y);
        }
        foreach (Transform t in rFoots)
        {
            CheckGenerateFootPrint(t, false, ref_y);
        }
    }

    private void CheckGenerateFootPrint(Transform foot, bool isLeft, float referenceY)
    {
        if (!_active)
            return;

        Vector3 pos = foot.position;
        // A foot counts as grounded when its height above the reference is within 0.0005 of its
        // Awake offset. A foot not registered in Awake throws here.
        bool atGround = pos.y - referenceY - _footHDistances[foot] < 0.0005f;

        // Only the change from grounded to raised spawns a print, so one lift gives one print.
        if (atGround != _lastFootAtGround[foot] && !atGround)
        {
            GameObject tempObj = Instantiate(lFootPrint);

            // Parenting to the foot first applies the template's local offset and rotation
            // relative to that foot. The later reparent keeps the world pose, so the print stays
            // put as the foot moves.
            tempObj.transform.SetParent(foot, true);
            tempObj.transform.localPosition = lFootPrint.transform.localPosition;
            tempObj.transform.localRotation = lFootPrint.transform.localRotation;
            Vector3 scale = lFootPrint.transform.localScale;
            if (!isLeft)
                scale.x *= -1;
            tempObj.transform.localScale = scale;

            tempObj.transform.SetParent(transform, true);

            _footPrints.Add(tempObj, Time.unscaledTime);
        }

        _lastFootAtGround[foot] = atGround;
    }

    protected override void Awake()
    {
        float ref_y = footReference.position.y;
        foreach (Transform t in lFoots)
        {
            _footHDistances.Add(t, t.position.y - ref_y);
            // Feet start as grounded, so the first lift after Awake spawns a print.
            _lastFootAtGround.Add(t, true);
        }
        foreach (Transform t in rFoots)
        {
            _footHDistances.Add(t, t.position.y - ref_y);
            _lastFootAtGround.Add(t, true);
        }

        base.Awake();
    }
}
