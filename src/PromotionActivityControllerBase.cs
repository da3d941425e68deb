/*
 * Base for promotion activity controllers that have no map entry, entry prefab, entry type or
 * level use. Instead of playing cutscenes, it marks them done in the user model. When the activity
 * has started on the active main map, the open cutscene is marked triggered and finished, and
 * closing marks the close cutscene the same way. The activity can close once it is completed or
 * out of time. A missing user model is logged and treated as closeable and finished.
 */
using System;
using UnityEngine;

public abstract class PromotionActivityControllerBase : ActivityController
{
    protected PromotionActivityControllerBase() { }

    public override Type GetEntryType
    {
        get
        {
            return null;
        }
    }

    public override string GetEntryPrefabPath
    {
        get
        {
            return string.Empty;
        }
    }

    public override bool ContainsMapEntry()
    {
        return false;
    }

    public override ActivityEntryType GetActivityEntryType()
    {
        return ActivityEntryType.Promotion;
    }

    public override ActivityEntry GetEntry()
    {
        return null;
    }

    public override bool IsLevelTypeAvailable(LevelStatus levelStatus)
    {
        return false;
    }

    public override bool CheckActBeginBlockMapSceneAutoShow(MapType maptype)
    {
        // Returns false in every case; the work here is marking the open cutscene done once
        // started on the main map.
        if (GameManager.Instance.IsActiveMainMapScene() && GetPeriod() == ActivityPeriod.Started)
        {
            var userModel = GetUserModel();

            if (userModel != null)
            {
                userModel.isOpenCutsceneTriggered = true;
                userModel.isOpenCutsceneFinished = true;
            }
            else
            {
                MTDebug.LogError(GetSignature() + " userModel is null, when call OnStarted()");
            }
        }

        return false;
    }

    protected override bool GetIsCanClose()
    {
        var userModel = GetUserModel();
        if (userModel != null)
        {
            // For example, timeLeft 0 with isCompleted false still allows closing.
            return userModel.isCompleted || userModel.timeLeft <= 0.0f;
        }
        
        MTDebug.LogError(GetSignature() + " userModel is null, when call GetIsCanClose()");
        return true;
    }

    protected override void OnClosed(bool byServer)
    {
        var userModel = GetUserModel();

        if (userModel != null)
        {
            userModel.isCloseCutsceneTriggered = true;
            userModel.isCloseCutsceneFinished = true;
        }
        else
        {
            MTDebug.LogError(GetSignature() + " userModel is null, when call OnClosed()");
        }
    }

    protected override bool IsEverythingFinished()
    {
        var userModel = GetUserModel();

        if (userModel != null)
        {
            // Finished once OnClosed has set isCloseCutsceneFinished.
            return userModel.isCloseCutsceneFinished;
        }

        MTDebug.LogError(GetSignature() + " userModel is null, when call IsEverythingFinished()");
        return true;
    }
}
