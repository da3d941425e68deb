using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's music and sounds. A sound is the clip Resources "Sounds/NAME" (a bundle path for
/// the ...Bundle calls); the named calls below play the clip of their own name, the typed ones
/// the clip TYPE_VALUE (e.g. Piano_Click). Music plays on one looping source and follows the
/// user's music switch; sounds play only while the user's sound switch is on.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public const string SOUND_FOLDER = "Sounds/";
    public const string MAP_BGM_PREFIX = "MapBGM_";
    public const string LEVEL_BGM = "LevelBGM";

    /// <summary>Name of the toy train's moving loop.</summary>
    public string toyTrainForwardName = "ToyTrainForward";

    public enum CandelabraSoundType
    {
        Fire,
        LitFirstOrSecondCandle,
    }

    public enum ClockSoundType
    {
        Countdown,
        ExtraMoves,
        TimeUp,
    }

    public enum CuckooSoundType
    {
        Open,
        Close,
        Clear,
    }

    public enum DoorAndKeySoundType
    {
        ClearKey,
        ClearLock,
        OpenDoor,
    }

    public enum FireworkSoundType
    {
        Explore1,
        Explore2,
        Explore3,
    }

    public enum LampSoundType
    {
        TurnOn,
        ClearAndCollect,
    }

    public enum LawnmowerSoundType
    {
        Chargging,
        Trigger,
    }

    public enum PianoSoundType
    {
        Click,
        Match,
        Elim,
    }

    public enum StatueSoundType
    {
        Decrease,
        Clear,
    }

    public enum TableSoundType
    {
        Match,
        Collected,
    }

    public enum TelephoneSoundType
    {
        Ring,
        Clear,
    }

    public enum TileSoundType
    {
        Collect,
    }

    public enum ToyTrainSoundType
    {
        Collect,
    }

    public enum UmbrellaSoundType
    {
        Match,
    }

    private static SoundManager _instance;
    private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
    private AudioSource _bgmSource;
    private string _bgmName;

    public static SoundManager Instance
    {
        get { return _instance; }
    }

    /// <summary>Makes the one SoundManager, kept across scenes.</summary>
    public static void InitInstance()
    {
        if (_instance != null)
        {
            return;
        }
        GameObject go = new GameObject("SoundManager");
        DontDestroyOnLoad(go);
        _instance = go.AddComponent<SoundManager>();
        _instance._bgmSource = go.AddComponent<AudioSource>();
        _instance._bgmSource.loop = true;
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }

    void Update()
    {
        _bgmSource.mute = !MusicEnabled();
    }

    private static bool MusicEnabled()
    {
        UserModel user = GameManager.Instance != null ? GameManager.Instance.User : null;
        return user == null || user.MusicEnabled;
    }

    private static bool SoundEnabled()
    {
        UserModel user = GameManager.Instance != null ? GameManager.Instance.User : null;
        return user == null || user.SoundEnabled;
    }

    /// <summary>The clip Sounds/NAME, loaded once; null when there is none.</summary>
    public AudioClip GetCatchedAudioClip(string name)
    {
        AudioClip clip;
        if (!_clips.TryGetValue(name, out clip))
        {
            clip = Resources.Load<AudioClip>(SOUND_FOLDER + name);
            _clips[name] = clip;
        }
        return clip;
    }

    private AudioClip GetBundleClip(string path)
    {
        AudioClip clip;
        if (!_clips.TryGetValue(path, out clip))
        {
            clip = AssetBundleManager.Instance.LoadAsset<AudioClip>(path);
            _clips[path] = clip;
        }
        return clip;
    }

    public void PlaySound(string name, float delay = 0f, float volume = 1f, bool loop = false)
    {
        Play(GetCatchedAudioClip(name), delay, volume, loop);
    }

    public void PlaySound(AudioClip clip, float delay = 0f, float volume = 1f, bool loop = false)
    {
        Play(clip, delay, volume, loop);
    }

    public void PlaySoundBundle(string path, float delay = 0f, float volume = 1f, bool loop = false)
    {
        Play(GetBundleClip(path), delay, volume, loop);
    }

    private void Play(AudioClip clip, float delay, float volume, bool loop)
    {
        if (clip == null || !SoundEnabled())
        {
            return;
        }
        AudioSource source = gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.loop = loop;
        if (delay > 0f)
        {
            source.PlayDelayed(delay);
        }
        else
        {
            source.Play();
        }
        if (!loop)
        {
            Destroy(source, delay + clip.length);
        }
    }

    /// <summary>Plays the music clip at path (a bundle path when fromBundle), replacing the music that plays.</summary>
    public void PlayBGMusic(string path, bool loop, bool fromBundle)
    {
        AudioClip clip = fromBundle ? GetBundleClip(path) : GetCatchedAudioClip(path);
        _bgmName = path;
        _bgmSource.Stop();
        _bgmSource.clip = clip;
        _bgmSource.loop = loop;
        if (clip != null)
        {
            _bgmSource.Play();
        }
    }

    private void PlayBGM(string name)
    {
        if (_bgmName == name && _bgmSource.isPlaying)
        {
            return;
        }
        PlayBGMusic(name, true, false);
    }

    public void StopBGMusic()
    {
        _bgmSource.Stop();
    }

    public void ResumeBGMusic()
    {
        if (_bgmSource.clip != null && !_bgmSource.isPlaying)
        {
            _bgmSource.Play();
        }
    }

    public void PlayMapBGM(MapType map)
    {
        PlayBGM(MAP_BGM_PREFIX + map);
    }

    /// <summary>Sets the music of the scene that is loading.</summary>
    public void OnSceneSwitched(SceneType scene)
    {
        if (scene == SceneType.MapScene)
        {
            PlayMapBGM(GameManager.Instance.User.CurrentMap);
        }
        else if (scene == SceneType.LevelScene)
        {
            PlayBGM(LEVEL_BGM);
        }
    }

    public void PlayAdd5MovesBGM()
    {
        PlayBGMusic("Add5MovesBGM", false, false);
    }

    public void PlayJammingTimeBGM()
    {
        PlayBGMusic("JammingTimeBGM", false, false);
    }

    public void PlayLevelFailBGM()
    {
        PlayBGMusic("LevelFailBGM", false, false);
    }

    public void PlayLevelWinBGM()
    {
        PlayBGMusic("LevelWinBGM", false, false);
    }

    public void PlaySocialBGM()
    {
        PlayBGMusic("SocialBGM", false, false);
    }

    public void Combo(string anim)
    {
        PlaySound("Combo_" + anim);
    }

    public void CrushIceLayer(bool spawnStar)
    {
        PlaySound(spawnStar ? "CrushIceLayerStar" : "CrushIceLayer");
    }

    public void PlayAnimalBallWinUpSound(int pitch)
    {
        PlaySound("AnimalBallWinUp_" + pitch);
    }

    public void PlayDailyWinPaperSound(float delay)
    {
        PlaySound("DailyWinPaper", delay);
    }

    /// <summary>Plays the box's opening sound after the music fades out over fadeTime.</summary>
    public void PlayMonkeyBoxOpenSound(float fadeTime)
    {
        StopBGMusic();
        PlaySound("MonkeyBoxOpen", fadeTime);
    }

    public void RainbowBombBoomStep(string step)
    {
        PlaySound("RainbowBombBoom_" + step);
    }

    public void PlayCandelabraSound(CandelabraSoundType type, float delay = 0f)
    {
        PlaySound("Candelabra_" + type, delay);
    }

    public void PlayClockSound(ClockSoundType type, float delay = 0f)
    {
        PlaySound("Clock_" + type, delay);
    }

    public void PlaySoundCuckoo(CuckooSoundType type, float delay = 0f)
    {
        PlaySound("Cuckoo_" + type, delay);
    }

    public void PlaySoundDoorAndKey(DoorAndKeySoundType type, float delay = 0f)
    {
        PlaySound("DoorAndKey_" + type, delay);
    }

    public void PlayFireworkSound(FireworkSoundType type, float delay = 0f)
    {
        PlaySound("Firework_" + type, delay);
    }

    public void PlayLampSound(LampSoundType type, float delay = 0f)
    {
        PlaySound("Lamp_" + type, delay);
    }

    public void PlaySoundLanwmower(LawnmowerSoundType type, float delay = 0f)
    {
        PlaySound("Lawnmower_" + type, delay);
    }

    public void PlayPianoSound(PianoSoundType type, float delay = 0f)
    {
        PlaySound("Piano_" + type, delay);
    }

    public void PlaySoundStatue(StatueSoundType type, float delay = 0f)
    {
        PlaySound("Statue_" + type, delay);
    }

    public void PlayTableSound(TableSoundType type, float delay = 0f)
    {
        PlaySound("Table_" + type, delay);
    }

    public void PlaySoundTelephone(TelephoneSoundType type, float delay = 0f)
    {
        PlaySound("Telephone_" + type, delay);
    }

    public void PlayTileSound(TileSoundType type, float delay = 0f)
    {
        PlaySound("Tile_" + type, delay);
    }

    public void PlaySoundToyTrain(ToyTrainSoundType type, float delay = 0f)
    {
        PlaySound("ToyTrain_" + type, delay);
    }

    public void PlayUmbrellaSound(UmbrellaSoundType type, float delay = 0f)
    {
        PlaySound("Umbrella_" + type, delay);
    }

    public void AddFiveStep()
    {
        PlaySound("AddFiveStep");
    }

    public void BalloonFlyAway()
    {
        PlaySound("BalloonFlyAway");
    }

    public void ButtonOff()
    {
        PlaySound("ButtonOff");
    }

    public void ButtonOn()
    {
        PlaySound("ButtonOn");
    }

    public void CollectToy()
    {
        PlaySound("CollectToy");
    }

    public void ColorColorBombExplode()
    {
        PlaySound("ColorColorBombExplode");
    }

    public void ConveyorMove()
    {
        PlaySound("ConveyorMove");
    }

    public void CreateBubble()
    {
        PlaySound("CreateBubble");
    }

    public void CreateColorBomb()
    {
        PlaySound("CreateColorBomb");
    }

    public void CreateHoneyJar()
    {
        PlaySound("CreateHoneyJar");
    }

    public void CreateStripedBomb()
    {
        PlaySound("CreateStripedBomb");
    }

    public void CrossBombExplode()
    {
        PlaySound("CrossBombExplode");
    }

    public void CrushHoney()
    {
        PlaySound("CrushHoney");
    }

    public void ElimContainer()
    {
        PlaySound("ElimContainer");
    }

    public void ElimJelly()
    {
        PlaySound("ElimJelly");
    }

    public void ElimMonster()
    {
        PlaySound("ElimMonster");
    }

    public void ExtraLargeBombExplode()
    {
        PlaySound("ExtraLargeBombExplode");
    }

    public void GainCoins()
    {
        PlaySound("GainCoins");
    }

    public void GainLife()
    {
        PlaySound("GainLife");
    }

    public void GirlFly()
    {
        PlaySound("GirlFly");
    }

    public void GirlInTeleporter()
    {
        PlaySound("GirlInTeleporter");
    }

    public void GirlMove()
    {
        PlaySound("GirlMove");
    }

    public void HarpElim()
    {
        PlaySound("HarpElim");
    }

    public void LargeBombExplode()
    {
        PlaySound("LargeBombExplode");
    }

    public void LargePlusLargeCombo()
    {
        PlaySound("LargePlusLargeCombo");
    }

    public void LargePlusSmallCombo()
    {
        PlaySound("LargePlusSmallCombo");
    }

    public void LinePlusSmallCombo()
    {
        PlaySound("LinePlusSmallCombo");
    }

    public void MapLevelButtonOn()
    {
        PlaySound("MapLevelButtonOn");
    }

    public void MirrorTransform()
    {
        PlaySound("MirrorTransform");
    }

    public void MonsterDizzy()
    {
        PlaySound("MonsterDizzy");
    }

    public void MonsterEat()
    {
        PlaySound("MonsterEat");
    }

    public void MonsterFly()
    {
        PlaySound("MonsterFly");
    }

    public void MouseMove()
    {
        PlaySound("MouseMove");
    }

    public void MusicExit()
    {
        PlaySound("MusicExit");
    }

    public void PillowCollectElement()
    {
        PlaySound("PillowCollectElement");
    }

    public void PillowTargetFull()
    {
        PlaySound("PillowTargetFull");
    }

    public void PlayAnimalBallCatHitBallSound()
    {
        PlaySound("PlayAnimalBallCatHitBallSound");
    }

    public void PlayAnimalBallEffectSound()
    {
        PlaySound("PlayAnimalBallEffectSound");
    }

    public void PlayAnimalKeepWinSound()
    {
        PlaySound("PlayAnimalKeepWinSound");
    }

    public void PlayGuitarSound()
    {
        PlaySound("PlayGuitarSound");
    }

    public void PlayIceCreanDrop()
    {
        PlaySound("PlayIceCreanDrop");
    }

    public void PlayIceCreanRewardFlyIn()
    {
        PlaySound("PlayIceCreanRewardFlyIn");
    }

    public void PlayJuiceMakeFinishSound()
    {
        PlaySound("PlayJuiceMakeFinishSound");
    }

    public void PlayJuiceMakeProgressSound()
    {
        PlaySound("PlayJuiceMakeProgressSound");
    }

    public void PlayJuiceOrderAppearSound()
    {
        PlaySound("PlayJuiceOrderAppearSound");
    }

    public void PlayLevelContinue()
    {
        PlaySound("PlayLevelContinue");
    }

    public void PlayLevelStartMelody()
    {
        PlaySound("PlayLevelStartMelody");
    }

    public void PlayMonkeyBoxClickSound()
    {
        PlaySound("PlayMonkeyBoxClickSound");
    }

    public void PlayMonkeyBoxRewardSound()
    {
        PlaySound("PlayMonkeyBoxRewardSound");
    }

    public void PlaySaveMoneyCoinsDropSound()
    {
        PlaySound("PlaySaveMoneyCoinsDropSound");
    }

    public void PlaySaveMoneyCountingNumberSound()
    {
        PlaySound("PlaySaveMoneyCountingNumberSound");
    }

    public void PlaySaveMoneyLightSound()
    {
        PlaySound("PlaySaveMoneyLightSound");
    }

    public void PlaySnowBallDrop()
    {
        PlaySound("PlaySnowBallDrop");
    }

    public void PlaySnowBallPower()
    {
        PlaySound("PlaySnowBallPower");
    }

    public void PlaySnowBallSound()
    {
        PlaySound("PlaySnowBallSound");
    }

    public void PlaySoundCurtains()
    {
        PlaySound("PlaySoundCurtains");
    }

    public void PlaySoundPlanks()
    {
        PlaySound("PlaySoundPlanks");
    }

    public void PlaySoundRedCarpet()
    {
        PlaySound("PlaySoundRedCarpet");
    }

    public void PopcornBucketEruption()
    {
        PlaySound("PopcornBucketEruption");
    }

    public void PopupWindowDown()
    {
        PlaySound("PopupWindowDown");
    }

    public void PopupWindowUp()
    {
        PlaySound("PopupWindowUp");
    }

    public void PropButtonSelect()
    {
        PlaySound("PropButtonSelect");
    }

    public void QuadSquareBombExplode()
    {
        PlaySound("QuadSquareBombExplode");
    }

    public void SetButtonOff()
    {
        PlaySound("SetButtonOff");
    }

    public void SetButtonOn()
    {
        PlaySound("SetButtonOn");
    }

    public void SquareBombExplode()
    {
        PlaySound("SquareBombExplode");
    }

    public void SquareSquareBombExplode()
    {
        PlaySound("SquareSquareBombExplode");
    }

    public void SquareStripedBombExplode()
    {
        PlaySound("SquareStripedBombExplode");
    }

    public void StripedBombExplode()
    {
        PlaySound("StripedBombExplode");
    }

    public void SwapAction()
    {
        PlaySound("SwapAction");
    }

    public void SwapFail()
    {
        PlaySound("SwapFail");
    }

    public void TargetCompleted()
    {
        PlaySound("TargetCompleted");
    }

    public void ThroughOutTeleporter()
    {
        PlaySound("ThroughOutTeleporter");
    }

    public void ToggleButtonOn()
    {
        PlaySound("ToggleButtonOn");
    }

    public void UsePropBroom()
    {
        PlaySound("UsePropBroom");
    }

    public void UsePropGlove()
    {
        PlaySound("UsePropGlove");
    }

    public void WallPaperTransition()
    {
        PlaySound("WallPaperTransition");
    }

    public void WindowClose()
    {
        PlaySound("WindowClose");
    }

    public void WindowOpen()
    {
        PlaySound("WindowOpen");
    }

    public void YouDidIt()
    {
        PlaySound("YouDidIt");
    }

    public void PlayTapOnElementSound(ElementType type)
    {
        PlaySound("TapOn_" + type);
    }
}
