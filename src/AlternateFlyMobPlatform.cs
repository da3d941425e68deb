/*
 * Holds up to two fly-mob element views in holder objects placed just off the left and right
 * screen edges. Init builds the holders, and AddMob creates an element view and parents it into
 * the first empty holder.
 */
using System;
using UnityEngine;
using QuabeRex.Utils;
using Random = UnityEngine.Random;

public class AlternateFlyMobPlatform : MonoBehaviour
{
    public GameObject platform;
    private GameObject[] mobs;

    public GameObject GetMobByIndex(int index)
    {
        if (mobs == null)
        {
            return null;
        }
        if (index < 0 || index >= mobs.Length)
        {
            return null;
        }
        return mobs[index];
    }

    public void AddMob(ElementModel model)
    {
        var key = -1;
        // A holder counts as free when it has no children; if both are taken, the mob is dropped
        // and no view is created.
        for (var i = 0; i < mobs.Length; i++)
        {
            if (mobs[i].transform.childCount == 0)
            {
                key = i;
                break;
            }
             
        }

        if (key == -1)
        {
          return;
        }
        var view = AssetUtility.CreateElement(model);
        LevelController.Current.currGridView.AddItem(view);
        view.StopAnim();
        TransformUtil.AddChild(mobs[key].transform, view.transform, true);
        // Raises the view above the holder origin by 0.385 of its own y scale.
        view.transform.localPosition = new Vector3(0, view.transform.localScale.y * 0.385f, 0f);
    }

    public void Init(bool active)
    {
        gameObject.SetActive(active);
        if (!active) return;

        platform.SetActive(false);

        mobs = new GameObject[2];

        for (var i = 0; i < mobs.Length; i++)
        {
            mobs[i] = new GameObject("flyMobHolder_" + (i));

            TransformUtil.AddChild(transform, mobs[i].transform, false);
        }

        var ca = Camera.main.GetComponent<QuabeRex.CameraAdapter>();

        // The first holder sits half the camera width plus 0.7 to the right, and the second is
        // mirrored to the left. With width 10 that gives 5.7 and -5.7, both at y 5.
        var startPositionX = ca.cameraSize.width*0.5f + 0.7f;
        var startPositionY = 5f;
        for (var i = 0; i < mobs.Length; i++)
        {
            if (i > 0)
            {
                startPositionX = -startPositionX;
            }
            mobs[i].transform.localPosition = new Vector3(startPositionX, startPositionY, 0);
        }
    }

}
