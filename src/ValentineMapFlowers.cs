/*
 * Plays a flower particle effect on the map for DisplayTime seconds. The effect starts on
 * BeforeEnterMapAnimEvent, unless the last scene was a level and changeMap is set, in which case
 * it stops. Resuming the app restarts the timer of a running effect or starts a stopped one.
 * Update counts time only while active and stops the particles when DisplayTime is reached; Stop
 * leaves _effect itself active.
 */
using UnityEngine;

public class ValentineMapFlowers : MonoBehaviour
{
    public const string SHOW_VALENTINEMAP_FLOWERS_EVENT = "show_valentine_map_flowers_event";
    [SerializeField]
    private GameObject _effect;
    [SerializeField]
    private float DisplayTime = 10;
    private ParticleSystem[] _particle;
    private bool _isActive = false;
    private float _lastTime = 0;

    private void Awake()
    {
        // Particle systems are collected once here, so systems added under _effect later are not
        // played or stopped.
        _particle = _effect.GetComponentsInChildren<ParticleSystem>();
        QuabeRex.EventManager.RegisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, this.OnBeforeEnterMapAnimEvent);
    }

    private void OnDestroy()
    {
        QuabeRex.EventManager.UnregisterEvent<bool>(HopEnvController.BeforeEnterMapAnimEvent, this.OnBeforeEnterMapAnimEvent);
    }

    private void OnApplicationPause(bool pause)
    {
        // On resume, a running effect gets a fresh DisplayTime and a stopped one is shown again.
        if (!pause)
        {
            if (_isActive)
            {
                _lastTime = 0;
            }else
            {
                Show();
            }
        }
    }

    private void Update()
    {
        if (!_isActive)
        {
            return;
        }

        _lastTime += Time.deltaTime;
        // With DisplayTime 10, the particles stop on the first frame at which 10 seconds have
        // built up since Show or the last resume.
        if (_lastTime >= DisplayTime)
        {
            Stop();
        }
    }

    private void OnBeforeEnterMapAnimEvent(bool changeMap)
    {
        if(QuabeRex.Singleton<GameManager>.Instance.LastSceneType == SceneType.LevelScene && changeMap)
        {
            Stop();
        }else
        {
            Show();
        }
    }

    private void Show()
    {
        _isActive = true;
        _effect.SetActive(true);
        _lastTime = 0;
        for (int i = 0; i < _particle.Length; i++)
        {
            _particle[i].Play();
        }
    }

    private void Stop()
    {
        _isActive = false;
        for (int i = 0; i < _particle.Length; i++)
        {
            // The true argument also stops the particle system's child systems.
            _particle[i].Stop(true);
        }
    }
}
