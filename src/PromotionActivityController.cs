/*
 * Holds the Halloween black cat promotion controller and its saved user model. The controller has
 * no activity entry. It plays its closing cutscene only for the House map while the player is on
 * that map, and a pending cutscene also blocks the map scene's auto-show. The model adds an
 * awardDone flag to the base promotion state.
 */
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

public class HalloweenBlackCatController : PromotionActivityControllerBase
{
    private const string _CUTSCENE_CLOSE_HOUSE = "Assets/Art/AbResources/Activity/BlackCatSale/Cutscenes/E_Seasonal_Halloween_BlackCat_Intro.prefab";
    public override ActivityType GetActivityType()
    {
        return ActivityType.Feature_Halloween_Blackcat;
    }

    public override string GetActivityName()
    {
        return "万圣节黑猫促销";
    }

    protected override string[] GetDownloadResNames()
    {
        return new string[] { "c106.ab", "c106_model.ab", "halloween_gift.ab" };
    }

    private HalloweenBlackCatUserModel _userModel = new HalloweenBlackCatUserModel();

    public override ActivityUserModel GetUserModel()
    {
        return _userModel;
    }

    public override ActivityEntry GetEntry()
    {
        return null;
    }

    protected override string GetCloseCutscenePath(MapType mapType)
    {
        if(mapType == MapType.House)
        {
            return _CUTSCENE_CLOSE_HOUSE;
        }
        return null;
    }

    public override bool CheckActOverBlockMapSceneAutoShow(MapType maptype)
    {
        // Any non-null result from CheckPlayCloseCutscene counts as a block.
        if (CheckPlayCloseCutscene() != null)
        {
            return true;
        }
        return false;
    }

    protected override bool IsNeedPlayCloseCutscene()
    {
        return base.IsNeedPlayCloseCutscene() && GameManager.Instance.User.CurrentMap == MapType.House;
    }

    protected override void OnClosed(bool byServer)
    {
        // Closing before completion marks the close cutscene as already triggered and finished in
        // the model.
        if(!_userModel.isCompleted)
        {
            _userModel.isCloseCutsceneTriggered = true;
            _userModel.isCloseCutsceneFinished = true;
        }
    }
}

public class HalloweenBlackCatUserModel : PromotionActivityUserModelBase
{
    public bool awardDone = false;

    public override MTJSONObject SerializeToJson(bool clear = false)
    {
        var json = base.SerializeToJson(clear);

        // awardDone is written unless the promotion is both closed and its close cutscene
        // triggered.
        if (!isClosed || !isCloseCutsceneTriggered)
        {
            json.Add("awardDone", awardDone);
        }

        return json;
    }

    public override void DeserializeFromJson(MTJSONObject data)
    {
        base.DeserializeFromJson(data);
        if(data != null)
        {
            awardDone = data.GetBool("awardDone", false);
        }
        else
        {
            // Null data resets the model to its defaults, which sets awardDone to false.
            Reset();
        }
    }

    public override void SetCompleted()
    {
        // Only clears the open flag; the base SetCompleted is not called.
        IsPromotionOpened = false;
    }

    public override void Reset()
    {
        base.Reset();
        awardDone = false;
    }
}
