/*
 * Replays a recorded match-3 game from two time-stamped lists held by GamePlayTracker: full grid
 * snapshots and player operations, each tagged with a round number. Update advances a millisecond
 * replay clock scaled by the play speed, and when the clock reaches the next record's time it
 * applies whichever list holds the lower round id. A grid snapshot rebuilds every board object
 * through InitGrid, and an operation starts a swap or prop animation that holds the clock until it
 * ends. StartGameReplay must run first, since it sets the indices, the clock and the round table
 * that PriorStep relies on; NextStep, PriorStep, Pause and Continue are manual controls layered on
 * that state.
 */
using System;
using System.Collections.Generic;

using QuabeRex;
using QuabeRex.Utils;


using UnityEngine;
using UnityEngine.UI;

using Spine;
using Spine.Unity;



public class ReplayScene : MonoBehaviour 
{
    /// <summary>
    /// Set in Start, so Instance returns null until this component's Start has run.
    /// </summary>
    private static ReplayScene _instance;
    private bool _isPlaying;

    /// <summary>
    /// True while a swap or prop animation is running; Update stops advancing the replay clock
    /// until it clears.
    /// </summary>
    private bool _isOperationning;
    /// <summary>
    /// Milliseconds left in the current animation, counted down each frame from _exchangeTotalTime.
    /// </summary>
    private int _exchangeOperationTime;
    /// <summary>
    /// Length in milliseconds of one swap pass, and of the time a prop image stays on screen.
    /// </summary>
    private float _exchangeTotalTime = 400;
    private GameObject _exchangeGO1;
    private GameObject _exchangeGO2;
    private Vector2 _exchangePos1;
    private Vector2 _exchangePos2;
    /// <summary>
    /// When set, a finished swap pass is played once more in reverse so the pieces return to their
    /// cells.
    /// </summary>
    private bool _exchangeFailed;

    /// <summary>
    /// Selection markers placed over the two cells of the next recorded swap; created on first use
    /// and destroyed with the hint holder's children.
    /// </summary>
    private GameObject _hint1;
    private GameObject _hint2;

    /// <summary>
    /// Kind of the record the clock is waiting for: 0 for a grid snapshot, 1 for an operation. Only
    /// UpdateUI reads it, to choose its label.
    /// </summary>
    private int _nextRoundType = 1;  
    private int _totalTime;

    public Transform gridRoot;
    public Transform tilesHolder;
    public Transform collectionHolder;
    public Transform elementHolder;
    public Transform additionHolder;
    public Transform conveyerHolder;
    public Transform propsHolder;
    public Transform nextHintHolder;
    public Transform exchangeHintHolder;
    public Transform roadHolder;
    public Texture2D tilesTexture;

    /// <summary>
    /// One-based round number of the last record applied; PriorStep uses it to index
    /// _roundDataList.
    /// </summary>
    private int _curRoundId;
    /// <summary>
    /// Replay clock in recorded milliseconds, on the same timeline as the records' time values.
    /// </summary>
    private long _startTime;
    /// <summary>
    /// Recorded time of the pending record; when _startTime reaches it that record is applied.
    /// </summary>
    private long _roundTime;

    /// <summary>
    /// Index of the next unapplied grid snapshot in ReplayDataGridState.
    /// </summary>
    private int _curStateId;
    /// <summary>
    /// Index of the next unapplied operation in ReplayDataOperation; UpdateUI derives the remaining
    /// operation count from it.
    /// </summary>
    private int _curOperationId;

    private float _playSpeed = 1;

    /// <summary>
    /// Goal list of the last snapshot drawn, used to fill the target slots in the UI.
    /// </summary>
    List<TargetItem> targets;

    /// <summary>
    /// Each board layer gets its own depth, from tiles at 1 down to hints at -0.7. conveyer_z is
    /// never assigned and stays 0.
    /// </summary>
    private float tiles_z = 1;
    private float road_z = -0.1f;
    private float collection_z = -0.2f;
    private float additions_z = -0.3f;
    private float element_z = -0.4f;
    private float obstacle_z = -0.5f;
    private float props_z = -0.6f;
    private float hint_z = -0.7f;
    private float conveyer_z;

    /// <summary>
    /// Every record of both lists merged in round order, so index k holds round k + 1; built by
    /// RefreshRoundDataList and read by PriorStep.
    /// </summary>
    private List<RoundData> _roundDataList = new List<RoundData>();

    public static ReplayScene Instance
    {
        get
        {
            return _instance;
        }
    }

	// Use this for initialization
	void Start () 
    {
        _instance = this;
	}

    /// <summary>
    /// Scales how fast the replay clock and animation timers run, and writes the rate to the
    /// "speedRate" label, so 2 shows "2X".
    /// </summary>
    public float PlaySpeed
    {
        set
        {
            _playSpeed = value;
            Transform trans = GameObject.Find("speedRate").transform;
            trans.GetComponent<Text>().text = _playSpeed.ToString() + "X";
        }
    }

	// Update is called once per frame
	void Update () 
    {
	    // Each playing frame either runs the pending animation or advances the clock toward the
	    // next record; UpdateUI runs every frame regardless.
	    if(_isPlaying)
        {
            // If either swap object was not found, the else branch below only waits out the timer
            // and then clears any prop image.
            if(_isOperationning)
            {
                if(_exchangeGO1 != null && _exchangeGO2 != null)
                {
                    // The frame time is truncated to whole milliseconds: at 60 frames per second
                    // and speed 1, 16.67 becomes 16.
                    _exchangeOperationTime -= (int)(Time.deltaTime * 1000 * _playSpeed);
                    if(_exchangeOperationTime > 0)
                    {
                        // Linear blend from the first cell to the second as the timer falls from
                        // 400 to 0. With cells (2,3) and (3,3) and 300 left, the weight is 0.75
                        // and the object sits at (2.25,3); the second object travels the opposite
                        // way.
                        Vector3 pos = (_exchangePos1 * _exchangeOperationTime / _exchangeTotalTime) + (_exchangePos2 * (1 - _exchangeOperationTime / _exchangeTotalTime));
                        _exchangeGO1.transform.localPosition = new Vector3(pos.x, pos.y, _exchangeGO1.transform.localPosition.z);

                        pos = (_exchangePos2 * _exchangeOperationTime / _exchangeTotalTime) + (_exchangePos1 * (1 - _exchangeOperationTime / _exchangeTotalTime));
                        _exchangeGO2.transform.localPosition = new Vector3(pos.x, pos.y, _exchangeGO1.transform.localPosition.z);
                    }
                    else
                    {
                        // Snap both objects exactly onto the swapped cells so _getElementGO can
                        // find them again by exact position.
                        _exchangeGO1.transform.localPosition = new Vector3(_exchangePos2.x, _exchangePos2.y, _exchangeGO1.transform.localPosition.z);
                        _exchangeGO2.transform.localPosition = new Vector3(_exchangePos1.x, _exchangePos1.y, _exchangeGO2.transform.localPosition.z);

                        // A rejected swap swaps the two references and restarts the timer, so the
                        // next pass moves each object back to the cell it started from.
                        if(_exchangeFailed)
                        {
                            GameObject temp = _exchangeGO1;
                            _exchangeGO1 = _exchangeGO2;
                            _exchangeGO2 = temp;

                            _exchangeOperationTime = (int)_exchangeTotalTime;
                            _exchangeFailed = false;
                        }
                        else
                        {
                            ClearAnimationTempData();
                        }
                    }
                }
                else
                {
                    // Prop operations, and swaps whose objects were missing, only wait for the
                    // timer before the prop image is removed.
                    _exchangeOperationTime -= (int)(Time.deltaTime * 1000f * _playSpeed);
                    if(_exchangeOperationTime <= 0)
                    {
                        _isOperationning = false;
                        //清除道具
                        TransformUtil.RemoveAllChildren(propsHolder);
                    }
                }
            }
            else
            {
                // The clock only moves while no animation runs, so an operation's animation time
                // is added to the gap before the next record.
                _startTime += (long)(Time.deltaTime * 1000 * _playSpeed);
                if(_startTime >= _roundTime)
                {
                    // Clamped so the countdown shown by UpdateUI never passes below zero.
                    _startTime = _roundTime;

                    GridStateItem state = null;
                    OperationItem opera = null;
                    // Peek at the next unapplied record in each list; a list that is used up
                    // yields null.
                    if( _curStateId < GamePlayTracker.Instance.ReplayDataGridState.Count )
                    {
                        state = GamePlayTracker.Instance.ReplayDataGridState[_curStateId];
                    }
                    
                    if(_curOperationId < GamePlayTracker.Instance.ReplayDataOperation.Count )
                    {
                        opera = GamePlayTracker.Instance.ReplayDataOperation[_curOperationId];
                    }

                    // With both lists used up the replay stops, and UpdateUI then shows the game
                    // result instead of a countdown.
                    if(state == null && opera == null)
                    {
                        _isPlaying = false;
                    }
                    else
                    {
                        // A used-up list counts as int.MaxValue, so the other list's record is
                        // chosen. If the states are done and the next operation has round 7, 7
                        // wins; on equal ids the operation branch is taken.
                        int stateBigInt = (state != null) ? state.roundId : int.MaxValue;
                        int operaBigInt = (opera != null) ? opera.roundId : int.MaxValue ;

                        // The round counter advances before the check below, so a record whose
                        // roundId does not match the expected round is logged but still applied.
                        _curRoundId ++;

                        if(stateBigInt < operaBigInt)
                        {
                            if(state.roundId != _curRoundId)
                            {
                                BelraNo.LogError ("StartGameReplay error: state round is not grid state!"); 
                            }
                             
                            _curStateId ++;

                            // A snapshot replaces the whole board rather than patching it, so
                            // every holder is emptied first.
                            ClearAllGameObjects();
                            InitGrid(state);
                        }
                        else
                        {
                           
                            if(opera.roundId != _curRoundId)
                            {
                                BelraNo.LogError ("StartGameReplay error: operation round is not operation!"); 
                            }

                            _curOperationId ++;

                            _isOperationning = true;

                            // Operation type 1 is a swap of the elements at (c1,r1) and (c2,r2);
                            // type 2 places a prop image at (c1,r1).
                            if(opera.OperType == 1)
                            {
                                // A swap recorded as unsuccessful is animated there and back,
                                // taking two passes of _exchangeTotalTime.
                                _exchangeFailed = !opera.success;

                                _exchangeOperationTime = (int)_exchangeTotalTime;
                                // Elements are found by their cell position, so this depends on
                                // the board drawn by the last InitGrid and on earlier swaps having
                                // snapped objects onto whole cells.
                                _exchangeGO1 = _getElementGO(opera.c1, opera.r1);
                                _exchangeGO2 = _getElementGO(opera.c2, opera.r2);

                                _exchangePos1 = new Vector2(opera.c1, opera.r1);
                                _exchangePos2 = new Vector2(opera.c2, opera.r2);
                            }
                            else if(opera.OperType == 2)
                            {
                                // Only Spoon, Cross and ColorBomb get an image. For any other prop
                                // no image is placed and the timer is not restarted, so the wait
                                // lasts only as long as the timer's current value.
                                Sprite sprite = null;
                                if(opera.propIdx == PropsType.Spoon)
                                {
                                    sprite = AssetUtility.CreateGamePropImage(PropsType.Spoon);
                                }
                                else if(opera.propIdx == PropsType.Cross)
                                {
                                    sprite = AssetUtility.CreateGamePropImage(PropsType.Cross);
                                }
                                else if(opera.propIdx == PropsType.ColorBomb)
                                {
                                    sprite = AssetUtility.CreateGamePropImage(PropsType.ColorBomb);
                                }

                                if(sprite != null)
                                {
                                    GameObject propGo = new GameObject("Prop" + opera.propIdx);
                                    SpriteRenderer spRender = propGo.AddComponent<SpriteRenderer>();
                                    spRender.sprite = sprite;
                    
                                    Transform trans = propGo.transform;
                                    trans.localPosition = new Vector3(opera.c1, opera.r1, props_z);
                                    TransformUtil.AddChild(propsHolder, trans);

                                    // The prop image stays up for one swap duration before the
                                    // else branch at the top of Update removes it.
                                    _exchangeOperationTime = (int)_exchangeTotalTime;
                                }
                            }
                        }

                        // Look ahead to set the time of the following record, so the countdown can
                        // start as soon as this record has been applied.
                        state = null;
                        opera = null;
                        if(_curStateId < GamePlayTracker.Instance.ReplayDataGridState.Count)
                        {
                            state = GamePlayTracker.Instance.ReplayDataGridState[_curStateId];
                        }
                        
                        if(_curOperationId < GamePlayTracker.Instance.ReplayDataOperation.Count)
                        {
                            opera = GamePlayTracker.Instance.ReplayDataOperation[_curOperationId];
                        }
                        
                        // With nothing left, _roundTime keeps its value, and the next time the
                        // clock reaches it Update finds both lists empty and stops.
                        if(state == null && opera == null)
                        {
                            
                        }
                        else
                        {
                            stateBigInt = (state != null) ? state.roundId : int.MaxValue;
                            operaBigInt = (opera != null) ? opera.roundId : int.MaxValue ;

                            // Same lowest-round-first rule as above; only an upcoming operation
                            // gets a hint showing the two cells that will be swapped.
                            if(stateBigInt < operaBigInt)
                            {
                                _roundTime = state.time;
                                _nextRoundType = 0;
                            }
                            else
                            {   
                                _roundTime = opera.time;
                                _nextRoundType = 1;

                                UpdateHint(opera);
                            }
                        }
                    }
                }
            }
        }

        UpdateUI();
	}

    /// <summary>
    /// Creates the two markers once under nextHintHolder at 0.61 scale and then only moves and
    /// toggles them.
    /// </summary>
    protected void UpdateHint(OperationItem opera)
    {
        if(_hint1 == null)
        {
            _hint1 = AssetUtility.InstantiatePrefab("Level/Grid/SpineSelect");
            _hint1.transform.localScale = new Vector3(0.61f, 0.61f, 0.61f);
            _hint1.name = "hint1";
            TransformUtil.AddChild(nextHintHolder.transform, _hint1.transform);   
        }

        if(_hint2 == null)
        {
            _hint2 = AssetUtility.InstantiatePrefab("Level/Grid/SpineSelect");
            _hint2.transform.localScale = new Vector3(0.61f, 0.61f, 0.61f);
            _hint2.name = "hint2";
            TransformUtil.AddChild(nextHintHolder.transform, _hint2.transform);   
        }

        // A swap shows both markers at its cells; any other operation type hides them.
        if(opera.OperType == 1)
        {
            _hint1.transform.localPosition = new Vector3(opera.c1, opera.r1, hint_z);
            _hint2.transform.localPosition = new Vector3(opera.c2, opera.r2, hint_z);
            _hint1.SetActive(true);
            _hint2.SetActive(true);
        }
        else
        {
            _hint1.SetActive(false);
            _hint2.SetActive(false);
        }
    }

    /// <summary>
    /// Reads the first snapshot without a count check, so ReplayDataGridState must hold at least
    /// one entry.
    /// </summary>
    public void StartGameReplay(int level, int time)
    {
        if(GamePlayTracker.Instance.ReplayDataGridState != null)
        {
            _curRoundId = 1;
            // The first snapshot is expected to be round 1; a mismatch is logged and the replay
            // starts anyway.
            GridStateItem firstState = GamePlayTracker.Instance.ReplayDataGridState[0];
            if(firstState.roundId != _curRoundId)
            {
                BelraNo.LogError ("StartGameReplay error: first round is not grid state!"); 
            }
            
            // Moves only the main camera's x and y, keeping its depth.
            Camera.main.transform.position = new Vector3(6f, 4, Camera.main.transform.position.z );
            // With operations recorded, the first wait runs until the first operation and its
            // cells are marked; otherwise _roundTime equals the start time, so the next frame
            // applies the next record at once.
            if(GamePlayTracker.Instance.ReplayDataOperation.Count > 0)
            {
                _roundTime = GamePlayTracker.Instance.ReplayDataOperation[0].time;
                UpdateHint(GamePlayTracker.Instance.ReplayDataOperation[0]);
            }
            else
            {
                _roundTime = firstState.time;
            }
  
            InitGrid(firstState);

            // The clock starts at the first snapshot's recorded time, because record times are
            // measured on the recording's timeline and do not start at zero.
            _startTime = firstState.time;
            _isPlaying = true;

            // Snapshot 0 is already on the board, so the next snapshot to apply is index 1.
            _curStateId = 1;
            _curOperationId = 0;
            _nextRoundType = 1;

            // Rebuilds the round table here so PriorStep works from this replay's data.
            RefreshRoundDataList();
        }
    }

    /// <summary>
    /// Clearing _isOperationning with _isPlaying stops both the clock and any running animation on
    /// the next frame.
    /// </summary>
    public void StopGameReplay()
    {
        _isPlaying = false;
        _isOperationning = false;

        ClearAllGameObjects();
    }

    /// <summary>
    /// The hint fields are reset because their objects live under nextHintHolder and are destroyed
    /// with it; UpdateHint recreates them. exchangeHintHolder is not emptied here, only by
    /// Continue.
    /// </summary>
    protected void ClearAllGameObjects()
    {
        TransformUtil.RemoveAllChildren(tilesHolder);
        TransformUtil.RemoveAllChildren(collectionHolder);
        TransformUtil.RemoveAllChildren(elementHolder);
        TransformUtil.RemoveAllChildren(additionHolder);
        TransformUtil.RemoveAllChildren(conveyerHolder);
        TransformUtil.RemoveAllChildren(propsHolder);
        TransformUtil.RemoveAllChildren(nextHintHolder);
        TransformUtil.RemoveAllChildren(roadHolder);

        // Dropping the references makes the next UpdateHint build new markers instead of using
        // destroyed ones.
        _hint1 = null;
        _hint2 = null;

    }

    /// <summary>
    /// Draws one snapshot. Each cell is a packed ulong read in row-major order, with column j as x
    /// and row i as y, one world unit per cell; collection toys and the target UI follow the cell
    /// loop.
    /// </summary>
    public void InitGrid(GridStateItem state)
    {        
        for(int i = 0; i < GridStateItem.MAX_ROW; i++)
        {
            for(int j = 0; j < GridStateItem.MAX_COL; j++)
            {
                // Cell layout: bit 0 tile, bits 1-2 a flag read by some elements, bit 3 conveyor,
                // bits 4-5 ice layers, bits 6-7 pretzel, bits 8-15 element type, 16-19 element
                // info, 20-23 ext, 24-26 container, bit 27 chain, bits 28-29 ice block. For
                // 0x00210121 this gives a tile, ice 2, element type 1, info 1 and ext 2.
                ulong tileInfo = state.State[i * GridStateItem.MAX_COL + j];     
                //tile
                if((tileInfo & 0x01) > 0)
                {
                    // The rect is 100 by 100 pixels starting at (1,1) in tilesTexture; with 100
                    // pixels per unit the tile sprite is exactly one cell wide.
                    Rect rect = new Rect(0, 0, 100, 100);
                    rect.x = 1; 
                    rect.y = 1;
                    Vector2 pivot = new Vector2(0.5f, 0.5f);
                    // A new Sprite is created for every tile cell.
                    Sprite sprite = Sprite.Create(tilesTexture, rect, pivot, 100f);

                    GameObject tileGO = new GameObject("Tile" + i + "_" + j);
                    SpriteRenderer spRender = tileGO.AddComponent<SpriteRenderer>();
                    spRender.sprite = sprite;

                    
                    
                    Transform tileTrans = tileGO.transform;
                    tileTrans.localPosition = new Vector3(j, i, tiles_z );
                    TransformUtil.AddChild(tilesHolder, tileTrans);
                }

                //ice
                ulong addType = (tileInfo & 0x00030) >> 4;
                // Ice layers 1 to 3 choose skin "IceLayer_1" to "IceLayer_3" on the shared
                // addition prefab.
                if(addType > 0)
                {
                    
                    GameObject IceObj = AssetUtility.InstantiatePrefab("Level/Additions/SpineAddition");
                    IceObj.name = "Spine ice";
                    SkeletonAnimation componentTemp = IceObj.GetComponent<SkeletonAnimation>();
                    // The skin is set both as the initial skin and on the live skeleton, then
                    // reset to its setup pose so the change shows at once.
                    string skinName = "IceLayer_" + addType.ToString();
                    componentTemp.initialSkinName = skinName;
                    componentTemp.Skeleton.SetSkin(skinName);
                    componentTemp.Skeleton.SetToSetupPose();
                    IceObj.transform.localPosition = new Vector3(j, i, additions_z );
                    IceObj.transform.localScale = new Vector3(0.61f, 0.61f, 1.0f);
                    
                    TransformUtil.AddChild(additionHolder, IceObj.transform);
                }


                //conveyer
                if((tileInfo & 0x008) > 0)
                {
                    // Conveyor cells all get the same forward prefab at scale 1; no direction is
                    // read from the cell.
                    GameObject conveyerObj = AssetUtility.InstantiatePrefab("Level/Conveyor/ConveyorForward");
                    conveyerObj.name = "conveyer";
                    float scale = 1f;
                    conveyerObj.transform.localPosition = new Vector3(j, i, conveyer_z );
                    conveyerObj.transform.localScale = new Vector3(scale, scale, 1.0f);
                    
                    TransformUtil.AddChild(conveyerHolder, conveyerObj.transform);
                }

                //element
                if((tileInfo & 0xFF00) > 0)
                {
                    // The element's info and ext nibbles are read only by the cases that use them,
                    // such as brick colour, bomb kind, or layer count.
                    ulong elementType =  (tileInfo & 0xFF00) >> 8 ;
                    ulong elementInfo = (tileInfo & 0xF0000) >> 16;
                    ulong ext = (tileInfo & 0xF00000) >> 20;
                    
                    // The type byte is cast to ElementType directly, except that 28 is mapped to
                    // FireWork explicitly.
                    ElementType eaType = (ElementType)(int)elementType; 
                    if(elementType > 27 && elementType == 28)
                    {
                        eaType = ElementType.FireWork;
                    }
                    
                    string preFabStr = null;
                    string skinStr = null;
                    float scale = 0.61f;

                    switch (eaType)
                    {
                    case ElementType.Jelly:
                    {
                        preFabStr = "Level/Elements/SpineElements";
                        // Info picks the colour, so info 3 gives skin "brick3_0".
                        skinStr = "brick" + elementInfo.ToString() + "_0";
                    }
                        break;
                        
                    case ElementType.Bomb:
                    {
                        preFabStr = "Level/Elements/SpineElements";
                        // The ext nibble picks the special-brick skin; an ext value outside these
                        // five cases leaves skinStr null.
                        BombType bombType = (BombType)ext;
                        switch (bombType)
                        {
                            case BombType.Horizontal:
                            {
                                skinStr = "brick0_heng"; 
                            }
                                break;
                            case BombType.Vertical:
                            {
                                skinStr = "brick0_shu";
                            }
                                break;
                            case BombType.Square:
                            {
                                skinStr = "bomb_square";
                            }
                                break;
                            case BombType.Color:
                            {
                                skinStr = "brick_color";
                            }
                                break;
                            case BombType.Cross:
                            {
                                skinStr = "bomb_cross";
                            }
                                break;
                        }

                    }
                        break;

                    case ElementType.CupCake:
                    {
                        preFabStr = "Level/Elements/SpineElements";
                        skinStr = "Cake";
                    }
                        break;

                    case ElementType.Waffle:
                    {
                        preFabStr = "Level/Elements/SpineWaffle";
                        // Ext gives the layer count in the skin name, so ext 2 gives "Waffle2".
                        skinStr = "Waffle" + ext.ToString();
                    }
                        break;

                    case ElementType.PopcornBucket:
                    {
                        preFabStr = "Level/Elements/PopcornBucket";
                        skinStr = "PopcornBucket_" + 3;
                    }
                        break;    
                        
                    case ElementType.CottonCandy:
                    {
                        preFabStr = "Level/Elements/SpineCottonCandy";
                        skinStr = "CottonCandy";
                    }
                        break;

                    case ElementType.Button:
                    {
                        preFabStr = "Level/Elements/SpineButtonElement";
                        skinStr = "default";
                    }
                        break;

                    case ElementType.Lock:
                    {
                        preFabStr = "Level/Elements/SpineLock";
                        skinStr = "default";

                    }
                        break;
                    case ElementType.AntiqueBox:
                    {
                        preFabStr = "Level/Elements/SpineAntique";
                        skinStr = "antiquebox_" + ext.ToString();
                        
                        // Only ext 1 gets a _has or _none suffix, set by bits 1-2 of the cell;
                        // MiceBox below applies that suffix for every ext.
                        if(ext == 1)
                        {
                            if((tileInfo & 0x6) > 0)
                            {
                                skinStr = skinStr + "_has";
                            }
                            else
                            {
                                skinStr = skinStr + "_none";
                            }
                        }
                    }
                        break;
                        
                    case ElementType.CottonCandyCreator:
                    {
                        preFabStr = "Level/Elements/CottonCandyCreator";
                        skinStr = "CottonCandyCreator";
                    }
                        break;

                    case ElementType.AddStep:
                    {
                        preFabStr = "Level/Elements/SpineElements";
                        skinStr = "AddStep_" + ext.ToString();
                    }
                        break;
                    
                    case ElementType.Stone:
                    {
                        preFabStr = "Level/Elements/SpineStone";
                        skinStr = "Stone_" + ext.ToString();
                    }
                        break;

                    case ElementType.ColorCopier:
                    {
                        preFabStr = "Level/Elements/SpineElements";
                        skinStr = "ColorCopier";
                    }
                        break;
                    case ElementType.Climber:
                    {
                        preFabStr = "Level/Elements/SpineElements";
                        skinStr = "Climber_" + elementInfo.ToString();
                    }
                        break;

                    case ElementType.EndlessWell:
                    {
                        preFabStr = "Level/Elements/EndlessWell";
                        skinStr = "EndlessWell";
                    }
                        break;
                    case ElementType.Alternater:
                    {
                        preFabStr = "Level/Elements/SpineElements";
                        skinStr = "Alternater_";
                        // Ext 0 is the closed skin and any other value the open one; Mushroom
                        // below uses the same zero test for little and normal.
                        if(ext == 0)
                        {
                            skinStr = skinStr + "closed";
                        }
                        else
                        {
                            skinStr = skinStr + "open";
                        }
                    }
                        break;
                    case ElementType.Mushroom:
                    {
                        preFabStr = "Level/Elements/SpineElements";
                        skinStr = "Mushroom_";
                        if(ext == 0)
                        {
                            skinStr = skinStr + "little";
                        }
                        else
                        {
                            skinStr = skinStr + "normal";
                        }
                    }
                        break;
                    case ElementType.MiceBox:
                    {
                        preFabStr = "Level/Elements/SpineMiceBox";
                        skinStr = "MiceBox_" + ext.ToString();
                        
                        if((tileInfo & 0x6) > 0)
                        {
                            skinStr = skinStr + "_has";
                        }
                        else
                        {
                            skinStr = skinStr + "_none";
                        }
                    }
                        break; 
                    case ElementType.FireWork:
                    {
                        preFabStr = "Level/Elements/SpineElements";
                        skinStr = "AngryBirds" + ext.ToString();
                    }
                        break;
                    default: break;
                    }

                    // Every element type must set preFabStr in the switch. An unlisted type
                    // reaches here with null and is not drawn.
                    if(preFabStr != null)
                    {
                    GameObject elementObj = AssetUtility.InstantiatePrefab(preFabStr); 
                    elementObj.name = "Spine" + eaType.ToString();
                    elementObj.SetAlpha(1);
                    elementObj.transform.localPosition = new Vector3(j, i, element_z );
                    elementObj.transform.localScale = new Vector3(scale, scale, 1.0f);
                    elementObj.transform.localEulerAngles = new Vector3(0, 0, 0 );

                    // Some prefabs keep their skeleton on a child object rather than the root, so
                    // the lookup falls back to the children.
                    SkeletonAnimation animObj = elementObj.GetComponent<SkeletonAnimation>();

                    if(animObj != null)
                    {
                        animObj.initialSkinName = skinStr;
                        animObj.Skeleton.SetSkin(skinStr);
                        animObj.Skeleton.SetToSetupPose();
                    }
                    else 
                    {
                        animObj = elementObj.GetComponentInChildren<SkeletonAnimation>();
                        animObj.initialSkinName = skinStr;
                        animObj.Skeleton.SetSkin(skinStr);
                        animObj.Skeleton.SetToSetupPose();
                    }
                    
                    
                    TransformUtil.AddChild(elementHolder, elementObj.transform);
                    }
                }

                
                //obstacle pretzel
                addType = (tileInfo & 0xC0) >> 6;
                // Bits 6-7 give pretzel levels 1 to 3. For these obstacles the object's name, such
                // as "Pretzel_2", doubles as the skin name.
                if(addType > 0)
                {
                    string preFabStr = "Level/Obstacles/Pretzel";
                    float scale = 0.61f;

                    GameObject prozeObj = AssetUtility.InstantiatePrefab(preFabStr); 
                    prozeObj.name = "Pretzel_" + addType.ToString();
                    prozeObj.transform.localPosition = new Vector3(j, i, obstacle_z );
                    prozeObj.transform.localScale = new Vector3(scale, scale, 1.0f);

                    TransformUtil.AddChild(additionHolder, prozeObj.transform);

                    SkeletonAnimation animObj = prozeObj.GetComponent<SkeletonAnimation>();

                    if(animObj != null)
                    {
                        animObj.initialSkinName = prozeObj.name;
                        animObj.initialSkinName = prozeObj.name;
                        animObj.Skeleton.SetSkin(prozeObj.name);
                        animObj.Skeleton.SetToSetupPose();
                    }
                }

                //obstacle container
                addType = (tileInfo & 0x7000000) >> 24;
                // Bits 24-26 give a container level of 1 to 7, named and skinned as "Container_N".
                if(addType > 0)
                {
                    string preFabStr = "Level/Obstacles/Container";
                    float scale = 0.61f;
                    
                    GameObject conObj = AssetUtility.InstantiatePrefab(preFabStr); 
                    conObj.name =  "Container_" + addType.ToString(); ;
                    conObj.transform.localPosition = new Vector3(j, i, obstacle_z );
                    conObj.transform.localScale = new Vector3(scale, scale, 1.0f);
                    
                    TransformUtil.AddChild(additionHolder, conObj.transform);

                    SkeletonAnimation animObj = conObj.GetComponent<SkeletonAnimation>();
                    if(animObj != null)
                    {
                        animObj.initialSkinName = conObj.name;
                        animObj.initialSkinName = conObj.name;
                        animObj.Skeleton.SetSkin(conObj.name);
                        animObj.Skeleton.SetToSetupPose();

                    }
                }

                //obstacle chain
                addType = (tileInfo & 0x8000000);
                // The chain bit is tested without shifting, so addType is 0x8000000 when set; the
                // single "default" name is its skin.
                if(addType > 0)
                {
                    string preFabStr = "Level/Obstacles/SpineChain";
                    float scale = 0.61f;
                    
                    GameObject chainObj = AssetUtility.InstantiatePrefab(preFabStr);
                    chainObj.name = "default";
                    chainObj.transform.localPosition = new Vector3(j, i, obstacle_z );
                    chainObj.transform.localScale = new Vector3(scale, scale, 1.0f);
                    
                    TransformUtil.AddChild(additionHolder, chainObj.transform);

                    SkeletonAnimation animObj = chainObj.GetComponent<SkeletonAnimation>();
                    if(animObj != null)
                    {
                        animObj.initialSkinName = chainObj.name;
                        animObj.initialSkinName = chainObj.name;
                        animObj.Skeleton.SetSkin(chainObj.name);
                        animObj.Skeleton.SetToSetupPose();

                    }
                }

                //obstacle iceBlock
                addType = (tileInfo & 0x30000000) >> 28;
                // Bits 28-29 give ice block levels 1 to 3, skinned "IceBlock_N".
                if(addType > 0)
                {
                    string preFabStr = "Level/Obstacles/IceBlock";
                    float scale = 0.61f;
                    
                    GameObject iceObj = AssetUtility.InstantiatePrefab(preFabStr);
                    iceObj.name = "IceBlock_" + addType.ToString();
                    iceObj.transform.localPosition = new Vector3(j, i, obstacle_z );
                    iceObj.transform.localScale = new Vector3(scale, scale, 1.0f);
                    
                    TransformUtil.AddChild(additionHolder, iceObj.transform);

                    SkeletonAnimation animObj = iceObj.GetComponent<SkeletonAnimation>();
                    if(animObj != null)
                    {
                        animObj.initialSkinName = iceObj.name;
                        animObj.initialSkinName = iceObj.name;
                        animObj.Skeleton.SetSkin(iceObj.name);
                        animObj.Skeleton.SetToSetupPose();
                    }
                }


            }
        }

        //collection

        for(int i = 0; i < state.collection.Count; i++)
        {
            // Collection toys span several cells and are listed apart from the cell grid, with a
            // top-left cell plus row and column spans.
            string preFabStr = null;
            string skinStr = null;

            CollectionItem item = state.collection[i];
            float angle = 0;
            float scale = 1;

            // Type 1 is the unicorn toy and type 2 the duck toy. Types 3 and 4 are skipped
            // entirely, and any other type goes on with preFabStr left null.
            if(item.type == 1)
            {
                preFabStr = "Level/Collections/ToyUnicorn";
                int rowSpan = item.rowSpan;
                int colSpan = item.colSpan;

                // Prefabs are built taller than wide, so a toy wider than tall is turned 90
                // degrees.
                if(colSpan > rowSpan)
                {
                    angle = 90;
                }

                // The unicorn prefab is chosen by its long-to-short side ratio, matched within
                // 0.01, and scaled to its short side. A 2 by 4 toy has ratio 2, gets "1x2" and
                // scale 2; a 2 by 3 gets "2x3" and scale 1; a 3 by 4 keeps scale 1.
                int bigInt = Math.Max(rowSpan, colSpan);
                int smallInt = Math.Min(rowSpan, colSpan);
                // A zero span here divides by zero and gives infinity or NaN in float arithmetic,
                // which matches none of the ratios.
                float spanRatio = bigInt * 1.0f / smallInt;

                float span11Ratio = 1.0f;
                float span12Ratio = 2.0f;
                float span23Ratio = 1.5f;
                float span34Ratio = 1.3333334f;

                float compePreci = 0.01f;

                if(spanRatio > (span11Ratio - compePreci) && spanRatio < (span11Ratio + compePreci))
                {
                    preFabStr = preFabStr + "1x1";
                    scale = 0.5f * colSpan;
                }
                else if(spanRatio > (span12Ratio - compePreci) && spanRatio < (span12Ratio + compePreci))
                {
                    preFabStr = preFabStr + "1x2";
                    // Each 1x2 prefab cell appears to equal one grid cell, since the scale is the
                    // short side itself; the 1x1 and 2x3 cases use half the span instead.
                    scale = smallInt;
                }
                else if(spanRatio > (span23Ratio - compePreci) && spanRatio < (span23Ratio + compePreci))
                {
                    preFabStr = preFabStr + "2x3";
                    scale = 0.5f * smallInt;
                }
                else if(spanRatio > (span34Ratio - compePreci) && spanRatio < (span34Ratio + compePreci))
                {
                    preFabStr = preFabStr + "3x4";
                }
            }
            else if(item.type == 2)
            {
                preFabStr = "Level/Collections/ToyDuck";
            }
            else if(item.type == 3)
            {
                continue;
            }
            else if(item.type == 4)
            {
                continue;
            }

            GameObject collectionObj = AssetUtility.InstantiatePrefab(preFabStr);

            SkeletonAnimation animObj = collectionObj.GetComponent<SkeletonAnimation>();

            if(animObj != null)
            {
                animObj.initialSkinName = skinStr;
            }

            //更新位置信息
            float xx = item.col + item.colSpan/2.0f - 0.5f;
            // Centres the toy over its span: col 2 with colSpan 2 gives 2 + 1 - 0.5 = 2.5, halfway
            // between cells 2 and 3.
            float yy = item.row + item.rowSpan/2.0f - 0.5f;
            collectionObj.transform.localPosition = new Vector3(xx, yy, collection_z );
            collectionObj.transform.localScale = new Vector3(scale, scale, 1);
            collectionObj.transform.localRotation = Quaternion.Euler(0, 0, angle);
            TransformUtil.AddChild(collectionHolder, collectionObj.transform);
        }

        // Fills up to four goal slots named "target1" to "target4" under "targetRoot"; with no
        // target list the slots are left as they were.
        targets = state.targets;
        Transform trans = GameObject.Find("targetRoot").transform;
        if(targets != null)
        {
            for(int i = 0; i < targets.Count; i++) 
            {

                Transform trans1 = trans.Find("target" + (i + 1).ToString());
                if(trans1 != null)
                {
                    trans1.gameObject.SetActive(true);
                    //图标
                    string url = "Requires/" + GetResourceURL(targets[i].type, targets[i].subType, targets[i].color);
                    // The icon is taken from the SpriteRenderer of a prefab under
                    // Resources/Requires whose name comes from GetResourceURL, and the label shows
                    // eliminated over required, for example "3/10".
                    GameObject gameInfoObj = Resources.Load<GameObject>(url);
                    trans1.GetComponent<Image>().sprite = gameInfoObj.GetComponent<SpriteRenderer>().sprite;

                    Transform trans2 = trans1.Find("Text");
                    Text txt = trans2.GetComponent<Text>();
                    txt.text = targets[i].numElim + "/" + targets[i].numReq;

                }
            }

            // Slots past the last target are hidden, so two targets leave "target3" and "target4"
            // off.
            for(int i = targets.Count; i < 4; i++) 
            {
                Transform trans1 = trans.Find("target" + (i + 1).ToString());
                trans1.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns the toy name of the collection covering a cell, with bounds compared inclusively at
    /// both ends: a toy at col 3 with colSpan 2 matches cols 3 to 5.
    /// </summary>
    private string _getCollectName(int col, int row, GridStateItem state)
    {
        for(int i = 0; i < state.collection.Count; i++)
        {
            CollectionItem item = state.collection[i];
            if(col >= item.col && col <= item.col + item.colSpan && row >= item.row && row <= item.row + item.rowSpan )
            {
                if(item.type == 2)
                {
                    return "ToyDuck";
                }
                else if(item.type == 1)
                {
                    return "ToyUnicorn";
                }
            }
        }

        // Cells outside every collection, or in one of another type, fall back to "ToyDuck".
        return "ToyDuck";
    }

    /// <summary>
    /// Linear search by exact position equality, so only an element sitting on whole-number cell
    /// coordinates at element_z is found; none found returns null.
    /// </summary>
    private GameObject _getElementGO(int col, int row)
    {
        for(int i = 0; i < elementHolder.childCount; i++)
        {
            if(elementHolder.GetChild(i).transform.localPosition.Equals(new Vector3(col, row, element_z )))
            {
                return elementHolder.GetChild(i).gameObject;
            }
        }

        return null;
    }

    protected void OnGUI()
    {
        
    }

    /// <summary>
    /// Looks the labels up by name every frame, so objects named "stateText" and "operationText"
    /// must exist in the scene.
    /// </summary>
    protected void UpdateUI()
    {
        GameObject stateGO = GameObject.Find("stateText");
        GameObject operationGO = GameObject.Find("operationText");

        // After the replay stops, the label shows the result of the recorded game; a result other
        // than Win, Fail or Quit leaves the text unchanged.
        if(!_isPlaying)
        {
            if(GamePlayTracker.Instance.Result == GameResult.Win)
            {
                stateGO.GetComponent<Text>().text = "过关!";
            }
            else if(GamePlayTracker.Instance.Result == GameResult.Fail)
            {
                stateGO.GetComponent<Text>().text = "失败!";
            }
            else if(GamePlayTracker.Instance.Result == GameResult.Quit)
            {
                stateGO.GetComponent<Text>().text = "放弃游戏!";
            }
        }
        else
        {
            string curStr = null;
            // While waiting for an operation the countdown is clamped to zero; while waiting for a
            // snapshot the raw difference is shown.
            if(_nextRoundType == 1)
            {
                //下一步操作时间
                long temp = _roundTime > _startTime ? _roundTime - _startTime : 0;
                curStr = "下次操作: " + temp;
            }
            else
            {
                //正在消除，消除的时间计算
                curStr = "正在消除: " + (_roundTime - _startTime);
            }

            stateGO.GetComponent<Text>().text = curStr;
        }

        // Shows operations not yet applied over the total, so 10 operations with 3 applied reads
        // "7 / 10".
        string curStr1 = "剩余操作次数: " + (GamePlayTracker.Instance.ReplayDataOperation.Count - _curOperationId) + 
                    " / " + GamePlayTracker.Instance.ReplayDataOperation.Count;
        operationGO.GetComponent<Text>().text = curStr1;
    }

    /// <summary>
    /// Builds the Resources name of a goal's icon prefab from its item type, subtype and colour; an
    /// unlisted item type returns an empty string.
    /// </summary>
    public string GetResourceURL( ItemType type, int subType, ElementColor color)
            {
                string item = string.Empty;
                if ( type == ItemType.Element )
                {
                    if (subType == 1)
                    {
                        // Plain bricks and subtype 105 append the colour's numeric value, so
                        // colour value 3 gives "brick3"; subtype 6 appends the colour's enum name
                        // instead.
                        item = "brick" + (int)color;
                    }
                    else if (subType == 105)
                    {
                        item = "FlyMob" + (int)color;
                    }
                    else if (subType == 3)
                    {
                        item = "Cake";
                    }
                    else if (subType == 6)
                    {
                        item = ElementType.MusicNote.ToString() + color.ToString();
                    }
                    else
                    {
                        // Any other element subtype uses the ElementType name with that numeric
                        // value, or the bare number if the enum has no such member.
                        item = ((ElementType)subType).ToString();
                    }
                }
                else if (type == ItemType.Addition)
                {
                    item = ((AdditionType)subType).ToString();
                }
                else if (type == ItemType.Obstacle)
                {
                    item = ((ObstacleType)subType).ToString();
                }
                else if ( type == ItemType.Collection)
                {
                    item = "Toy";
                }
                else if ( type == ItemType.Jam)
                {
                    item = "Jam";
                }

                return item;
            }

    /// <summary>
    /// Overlays a stripe between each pair of cells that could be swapped in the latest snapshot;
    /// the clock is not touched here.
    /// </summary>
    public void Pause()
    {
        // _curStateId points at the next snapshot, so the one on the board is at _curStateId - 1;
        // this needs StartGameReplay to have run.
        GridStateItem state = GamePlayTracker.Instance.ReplayDataGridState[_curStateId - 1];
        GameObject stripeRes = Resources.Load<GameObject>("StartProps/Stripe");
        // The swappable list holds cells as (column, row) pairs, two entries per possible swap, so
        // its count must be even.
        for(int i = 0; i < state.swapable.Count; i += 2)
        {
            int col1 = state.swapable[i].Key;
            int row1 = state.swapable[i].Value;
            int col2 = state.swapable[i + 1].Key;
            int row2 = state.swapable[i + 1].Value;

            GameObject hintGO = new GameObject("swapableHint" + i);
            SpriteRenderer spRender = hintGO.AddComponent<SpriteRenderer>();
            spRender.sprite = stripeRes.GetComponent<SpriteRenderer>().sprite;


            // The stripe sits at the midpoint of the two cells: (2,3) and (3,3) give (2.5,3).
            hintGO.transform.localPosition = new Vector3((col1 + col2) / 2f, (row1 + row2) / 2f, hint_z );
            hintGO.transform.localScale = new Vector3(0.6f, 1.2f, 1f );

            // A same-row pair is a horizontal swap, so the stripe, 1.2 tall by default, is turned
            // to lie along x.
            if(row1 == row2)
            {
                hintGO.transform.localRotation = Quaternion.Euler(0, 0, 90);
            }

            TransformUtil.AddChild(exchangeHintHolder, hintGO.transform);
        }
    }

    /// <summary>
    /// Removes every stripe that Pause added.
    /// </summary>
    public void Continue()
    {
        TransformUtil.RemoveAllChildren(exchangeHintHolder);
    }
 
    /// <summary>
    /// Jumps the clock to the pending record's time so the next frame applies it; during an
    /// animation it takes effect once the animation ends.
    /// </summary>
    public void NextStep()
    {
        _startTime = _roundTime;
    }

    /// <summary>
    /// Steps back one round by redrawing the nearest earlier snapshot and rewinding the clock and
    /// both list indices.
    /// </summary>
    public void PriorStep()
    {
        if(_curRoundId > 1)
        {
            // Index _curRoundId - 2 is the round before the last applied one, and the loop walks
            // back from there to a snapshot round.
            int roundDataIdx = _curRoundId - 2;
            while(roundDataIdx > 1 && _roundDataList[roundDataIdx].roundType != RoundType.State)
            {
                roundDataIdx -- ;
            }

            // Example with rounds 1 state, 2 operation, 3 state, 4 operation and _curRoundId 4:
            // the walk stops at index 2, so snapshot 1 is drawn.
            GridStateItem state = GamePlayTracker.Instance.ReplayDataGridState[_roundDataList[roundDataIdx].subId];

            ClearAllGameObjects();
            InitGrid(state);

            // The clock restarts at the previous round's time and waits for the current round's
            // time, so the round just undone is played again next.
            _startTime = _roundDataList[_curRoundId - 2].roundTime;
            _roundTime = _roundDataList[_curRoundId - 1].roundTime;

            // In the example _curRoundId becomes 3, _curStateId 2, and the count below finds the
            // one operation in rounds 1 to 3, so the next operation is index 1, the one in round
            // 4.
            _curRoundId = _curRoundId - 1;

            _curStateId = _roundDataList[roundDataIdx].subId + 1;
            // After the decrement, _roundDataList[_curRoundId] is the upcoming round. The
            // operations in the rounds before it give the next operation index.
            _curOperationId = 0;
            for(int k = 0; k < _curRoundId; k++)
            {
                if(_roundDataList[k].roundType == RoundType.Operation)
                {
                    _curOperationId ++;
                }
            }

            ClearAnimationTempData();
        }
    }

    /// <summary>
    /// Ends the animation phase and hides the swap markers without destroying them, so UpdateHint
    /// can show them again.
    /// </summary>
    public void ClearAnimationTempData()
    {
        _exchangeGO1 = null;
        _exchangeGO2 = null;
        _exchangeOperationTime = 0;
        _isOperationning = false;

        if(_hint1 != null)
            _hint1.SetActive(false);

        if(_hint2 != null)
            _hint2.SetActive(false);
    }

    /// <summary>
    /// Merges the snapshot and operation lists into one table of rounds numbered from 1, recording
    /// each round's type, time and index in its source list.
    /// </summary>
    protected void RefreshRoundDataList()
    {
        _roundDataList.Clear();

        List<GridStateItem> stateData = GamePlayTracker.Instance.ReplayDataGridState;
        List<OperationItem> operaData = GamePlayTracker.Instance.ReplayDataOperation;

        int curRoundId = 1;
        int stateIdx = 0;
        int operaIdx = 0;

        // Each pass takes the record holding the next round number, preferring a snapshot. States
        // with rounds 1 and 3 and operations with rounds 2 and 4 give S1 (index 0), O2 (0), S3
        // (1), O4 (1).
        while(stateIdx < stateData.Count || operaIdx < operaData.Count)
        {
            if(stateIdx < stateData.Count)
            {
                if(stateData[stateIdx].roundId == curRoundId)
                {
                    RoundData roundData;
                    roundData = new RoundData();
                    roundData.roundId = curRoundId;
                    roundData.roundType = RoundType.State;
                    roundData.roundTime = stateData[stateIdx].time;
                    // subId keeps the record's index in its own list, which PriorStep uses to
                    // fetch the snapshot.
                    roundData.subId = stateIdx ++ ;

                    curRoundId ++;
                    _roundDataList.Add(roundData);

                    // Restarting the loop lets the snapshot list match the next round before the
                    // operation list is looked at.
                    continue;
                }
                else if(stateData[stateIdx].roundId < curRoundId)
                {
                    // A snapshot whose round number was already taken is passed over.
                    stateIdx ++;
                }
            }

            // Reached when no snapshot holds the current round; an operation with a round number
            // already taken is likewise skipped.
            if(operaIdx < operaData.Count)
            {
                if(operaData[operaIdx].roundId == curRoundId)
                {
                    RoundData roundData;
                    roundData = new RoundData();
                    roundData.roundId = curRoundId;
                    roundData.roundType = RoundType.Operation;
                    roundData.roundTime = operaData[operaIdx].time;
                    roundData.subId = operaIdx ++ ;
                    curRoundId ++;
                    _roundDataList.Add(roundData);
                }
                else if(operaData[operaIdx].roundId < curRoundId)
                {
                    operaIdx ++;
                }
            }
        }
    }
}
