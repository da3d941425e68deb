/*
 * Shows a grid addition layer as an ItemView whose Spine skin and animation follow the model's
 * type and hp. Factory attaches the right component to a view object, and the grid then drives it
 * through UpdateHolder, UpdateView and OnHPChange. When hp drops, a crush animation, effect and
 * sound play, and the base refresh may wait for the animation to finish. When hp rises, an add
 * effect plays, and honey fades back in after the refresh.
 */
using System;
using UnityEngine;
using QuabeRex.Actions;
using QuabeRex.Utils;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

public class Addition : ItemView
{
    public static class Factory
    {
        /// <summary>
        /// Tiles and IceLayer get a plain Addition and RedCarpet gets a RedCarpetAddition; any
        /// other type adds nothing and returns null, so callers must check the result.
        /// </summary>
        public static Addition Create(GameObject view, AdditionType type)
        {
            Addition addition = null;
            switch (type)
            {
                case AdditionType.Tiles:
                case AdditionType.IceLayer:
                    addition = view.AddComponent<Addition>();
                    break;
                case AdditionType.RedCarpet:
                    addition = view.AddComponent<RedCarpetAddition>();
                    break;
            }

            return addition;

        }
    }
    public AdditionModel addition
    {
        get
        {
            return _model as AdditionModel;
        }

    }

    //要放进添加的对应的Holder里
    public override void UpdateHolder(Grid grid)
    {
        TransformUtil.AddChild(grid.GetHolder(GridHolderType.Addition), transform, false);
        AdjustZOrder(grid);
    }

    /// <summary>
    /// Picks the skin name from type and hp. For example, Tiles with hp 2 gives "FloorLayer_2", and
    /// Cloud gives "dust_Two" at hp 2, otherwise "dust_Road" or "dust_blank" depending on its
    /// cell's road node. Types without a case leave skin null, so the current skin is kept.
    /// </summary>
    protected override void UpdateAnimSkin(string animName = null, bool loop = false, float startTime = 0.0f)
    {
        string skin = null;
        switch (addition.type)
        {
            case AdditionType.Honey:
                if (Engine.Instance.grid.GetCellAt(_model.position).HasDyeRug())
                {
                    skin = "Honey1";
                }
                else
                {
                    skin = "Honey2";
                }
                // Honey also re-parents itself under the addition holder of the current grid view
                // each time its skin is refreshed.
                UpdateHolder(LevelController.Current.currGridView);
                break;
            case AdditionType.Tiles:
                skin = "FloorLayer_" + _model.hp;
                break;
            case AdditionType.IceLayer:
                skin = "IceLayer_" + _model.hp;
                break;
            case AdditionType.Cloud:
                skin = "dust_";
                if (_model.hp == 2)
                {
                    skin = skin + "Two";
                }
                else
                {
                    if (Engine.Instance.grid.GetCellAt(_model.position).HasRoadNode())
                    {
                        skin = skin + "Road";
                    }
                    else
                    {
                        skin = skin + "blank";
                    }
                }
                break;
        }
        if (skin != null)
        {
            SetAnimSkin(skin, animName, loop, startTime);
        }
    }

    public override void UpdateView()
    {
        base.UpdateView();
        ShowStillAnim();
    }

    private void PlayHpChangeSound()
    {
        switch (addition.type)
        {
            case AdditionType.IceLayer:
                var cell = Engine.Instance.grid.GetCellAt(model.position);
                // The ice crush sound gets a flag that is true only when the same cell holds a
                // ToyUnicorn collection.
                bool spawnStar = cell.HasCollection() && cell.collectionModel.type == CollectionType.ToyUnicorn;
                SoundManager.Instance.CrushIceLayer(spawnStar);
                break;
            case AdditionType.Tiles:
                SoundManager.Instance.PlayTileSound( SoundManager.TileSoundType.Collect );
                break;
            case AdditionType.Honey:
                SoundManager.Instance.CrushHoney();
                break;
        }
    }

    /// <summary>
    /// 血量变化 刷新显示
    /// </summary>
    public override void OnHPChange()
    {
        var delay = 0f;
        MTCallFunc callFunc = null;
        // Compares hp against lastHp to tell a hit from a gain; an unchanged hp takes the gain
        // branch and plays the add effect.
        if (_model.hp < _model.lastHp)
        {
            delay = ShowCrushAnim();
            EffectController.Current.PlayCrushAdditionEffect(this);
            PlayHpChangeSound();
        }
        else
        {
            switch (addition.type)
            {
                case AdditionType.Honey:
                    // Honey restored to hp 1 is hidden at alpha 0 and reappears 0.2 s later
                    // through ShowAppearAnim, which is queued after the base refresh.
                    if (_model.hp == 1)
                    {
                        delay = 0.2f;
                        gameObject.SetAlpha(0);
                        callFunc = new MTCallFunc(ShowAppearAnim);
                    }
                    break;
            }
            EffectController.Current.PlayAddAdditionEffect(this);
        }

        // With a delay, the base refresh waits. For example, a Cloud dropping to hp 0 waits 0.44 s
        // for its break animation. The optional callback runs only after the base refresh.
        if (delay > 0)
        {
            if (callFunc == null)
            {
                gameObject.RunActions(new MTDelayTime(delay), new MTCallFunc(base.OnHPChange));
            }
            else
            {
                gameObject.RunActions(new MTDelayTime(delay), new MTCallFunc(base.OnHPChange), callFunc);
            }
        }
        else
        {
            base.OnHPChange();
        }
    }


    /// <summary>
    /// 飞行收集动画
    /// </summary>
    /// <returns></returns>
    public override bool ShowCollectAnim(int index)
    {
        // Returns false without spawning anything when the base rejects the collect or when no
        // flying clone can be built for the target at this index.
        if (!base.ShowCollectAnim(index))
        {
            return false;
        }
        TargetModel target = LevelController.Current.level.targets[index];
        var clone = AssetUtility.CreateFlyingTargetByTargetModel(target);
		if (clone != null ) {

			Addition addition = clone.GetComponent<Addition> ();
			if (addition != null) {
				AdditionType type = (AdditionType)target.subType;
				switch (type) {
				case AdditionType.Tiles:
					// The clone's Tiles skin uses hp + 1, so a tile left at hp 1 flies as
					// "FloorLayer_2".
					addition.SetAnimSkin ("FloorLayer_" + (_model.hp + 1), "FloorLayer_fly", false, 0);
					break;
				}
			}
			clone.transform.position = transform.position;

			EffectController effect = EffectController.Current;
			clone.transform.localScale = Vector3.one;

			effect.ItemFlyToTargetByAnimCurve (clone, index);

			return true;
		}

        return false;
    }
    public void ShowStillAnim()
    {
        var loop = false;
        switch (addition.type)
        {
            case AdditionType.Cloud:
            {
                loop = true;
                break;
            }
        }
        ShowAnim("still", loop);
    }
    public void ShowAppearAnim()
    {
        switch (addition.type)
        {
            case AdditionType.Honey:
            {
                // Acts only if hp is still 1 when the delayed call fires, and restores the alpha
                // that OnHPChange set to 0.
                if (addition.hp == 1)
                {
                    gameObject.SetAlpha(1);
                    UpdateAnimSkin("honey1_appear", false);
                }
                break;
            }
        }
    }
    private float ShowCrushAnim()
    {
        switch (addition.type)
        {
            case AdditionType.Cloud:
            {
                // The return value is the delay that OnHPChange waits; all other cases return 0.
                if (addition.hp == 0)
                {
                    ShowAnim("break");
                    return 0.44f;
                }
                break;
            }
        }
        return 0f;
    }
}
