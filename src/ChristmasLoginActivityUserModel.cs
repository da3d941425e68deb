/*
 * Holds per-user state for the Christmas login activity and persists it to JSON: how many rewards
 * may be and have been collected, a progress-update flag, and one finished flag per cutscene.
 * Reset restores the defaults and fills the cutscene list with `MAX_GET_COUNT` false entries.
 */
using QuabeRex;
using QuabeRex.Utils;
using System.Collections.Generic;
using UnityEngine;

public class ChristmasLoginActivityUserModel : ActivityUserModel
{
    public List<bool> cutsceneFinishStateList = new List<bool>();

    public int mayGetCount = 1;
    public int alreadyGetCount;
    public bool isCanUpdateProgress;

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        // Once the activity is closed and its close cutscene has been triggered, the base is asked
        // to clear and the activity fields are left out of the saved data.
        MTJSONObject data = base.SerializeToJson(clear || (isClosed && isCloseCutsceneTriggered));
        if (!isClosed || !isCloseCutsceneTriggered) {
            data.Add("mayGetCount", mayGetCount);
            data.Add("alreadyGetCount", alreadyGetCount);
            data.Add("isCanUpdateProgress", isCanUpdateProgress);

            MTJSONObject cutsceneStateListJsonData = MTJSONObject.CreateList();
            for (int i = 0; i < cutsceneFinishStateList.Count; ++i)
            {
                cutsceneStateListJsonData.Add(cutsceneFinishStateList[i]);
            }
            data.Add("cutSceneStateList", cutsceneStateListJsonData);
        }
        return data;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if(data != null)
        {
            // Missing keys load as 0 or false, so a saved record without "mayGetCount" yields 0,
            // not Reset's default of 1.
            mayGetCount = data.GetInt("mayGetCount", 0);
            alreadyGetCount = data.GetInt("alreadyGetCount", 0);
            isCanUpdateProgress = data.GetBool("isCanUpdateProgress", false);
            var cutsceneStateListJsonData = data.Get("cutSceneStateList");
            // Saved flags are appended to whatever the list already holds. The loop ends at once
            // when the key is absent.
            for (int i = 0; cutsceneStateListJsonData != null && i < cutsceneStateListJsonData.list.Count; ++i)
            {
                cutsceneFinishStateList.Add(cutsceneStateListJsonData.list[i].b);
            }
        }
        else 
        {
            Reset();
        }      
    }

    public override void Reset()
    {
        base.Reset();
        mayGetCount = 1;
        alreadyGetCount = 0;
        isCanUpdateProgress = false;
        cutsceneFinishStateList.Clear();
        for (int i = 0; i < ChristmasLoginActivityController.MAX_GET_COUNT; ++i)
        {
            cutsceneFinishStateList.Add(false);
        }
    }
}
