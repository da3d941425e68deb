/*
 * Owns the ambient animals of one map area: birds, butterflies, bees and terrestrial animals
 * already placed under a holder. Awake indexes the point components under each holder, grouping
 * bird points by every bird type they accept. Start spawns the configured counts from prefabs, and
 * animals call back here for random next points. LateUpdate steps the animals while a map scene is
 * active. PauseOrResume toggles them, and UpdateActive shows the area only when its task is
 * finished or no task is set.
 */
using QuabeRex;
using QuabeRex.Utils;
using System.Collections.Generic;
using UnityEngine;

public class MapAnimalArea : MonoBehaviour
{
    public string TaskId;
    public MapBirdPoint southPoint;
    public Transform birdsHolder;
    public int birdCount;
    public Transform butterflysHolder;
    public int butterflyCount;
    public Transform beeHolder;
    public int beeCount;
    public GameObject terrestrialAnimalsHolder;

    /// <summary>
    /// Cycled through in Start to choose the type of each default bird.
    /// </summary>
    public BirdType[] defaultBirdTypes = new BirdType[] { BirdType.GraySparrow, BirdType.BlueSparrow, BirdType.YellowSparrow };

    private bool _pause;
    private MapButterflyPoint[] _mapButterflyPoints;
    private MapBeeFlyPoint[] _mapBeeFlyPoints;
    private MapTerrestrialAnimal[] _mapTerrestrialAnimals;

    /// <summary>
    /// A point that accepts several bird types appears in several lists.
    /// </summary>
    private Dictionary<BirdType, List<MapBirdPoint>> _mapBirdPoints = new Dictionary<BirdType, List<MapBirdPoint>>();
    private List<MapBird> _mapBirds = new List<MapBird>();
    /// <summary>
    /// Birds from the bonus level are also kept here, so DestroyBonusBirds can find them.
    /// </summary>
    private List<MapBird> _bounsMapBirds = new List<MapBird>();
    private List<MapButterfly> _mapButterflys = new List<MapButterfly>();
    private List<MapBee> _mapBees = new List<MapBee>();

    private void Awake()
    {
        if (birdsHolder != null)
        {
            MapBirdPoint[] mapBirdPoints = birdsHolder.GetComponentsInChildren<MapBirdPoint>();
            foreach (var birdPoint in mapBirdPoints)
            {
                foreach (var birdType in birdPoint.targetBirdTypes)
                {
                    if (!_mapBirdPoints.ContainsKey(birdType))
                    {
                        _mapBirdPoints.Add(birdType, new List<MapBirdPoint>());
                    }
                    _mapBirdPoints[birdType].Add(birdPoint);
                }
            }
        }
        if (butterflysHolder != null)
        {
            _mapButterflyPoints = butterflysHolder.GetComponentsInChildren<MapButterflyPoint>();
        }
        if (beeHolder != null)
        {
            _mapBeeFlyPoints = beeHolder.GetComponentsInChildren<MapBeeFlyPoint>();
        }
        if (terrestrialAnimalsHolder != null)
        {
            _mapTerrestrialAnimals = terrestrialAnimalsHolder.GetComponentsInChildren<MapTerrestrialAnimal>();
        }
    }

    private void Start()
    {
        // Starts at a random type and cycles through the list. With 3 types, a start of 2 and
        // birdCount 4, the indices are 2, 0, 1, 2. defaultBirdTypes must be non-empty whenever
        // birdCount is above 0.
        var index = Random.Range(0, defaultBirdTypes.Length);
        for (int i = 0; i < birdCount; i++)
        {
            AddMapBird(defaultBirdTypes[index++ % defaultBirdTypes.Length], MapAnimalGenerateSource.Default);
        }
        for (int i = 0; i < butterflyCount; i++)
        {
            AddMapButterfly();
        }
        for (int i = 0; i < beeCount; i++)
        {
            AddMapBee();
        }
    }

    public void DestroyBonusBirds()
    {
        // Removes each bonus bird from _mapBirds and destroys it immediately; null entries are
        // skipped.
        for (var i = 0; i < _bounsMapBirds.Count; i++)
        {
            if(_bounsMapBirds[i] != null)
            {
                _mapBirds.Remove(_bounsMapBirds[i]);
                DestroyImmediate(_bounsMapBirds[i].gameObject);
            }
        }
        _bounsMapBirds.Clear();
    }

    public MapBird AddMapBird(BirdType birdType, MapAnimalGenerateSource source)
    {
        // A type that no point accepts logs an error and returns null, without spawning anything.
        if (!_mapBirdPoints.ContainsKey(birdType))
        {
            MTDebug.LogError("[MapAnimalArea]AddMapBird:birdType = " + birdType + ", name = " + gameObject.name);
            return null;
        }

        // The prefab path is built from the enum name of the bird type.
        MapBird mapBird = AssetUtility.InstantiatePrefab(
            string.Format("Assets/Art/AbResources/HopEnv/Default/HouseDefault/MapBird_{0}.prefab", birdType), true, true, true)
            .GetComponent<MapBird>();
        TransformUtil.AddChild(birdsHolder, mapBird.transform, false);
        mapBird.Init(this, birdType, source);
        _mapBirds.Add(mapBird);
        if(source == MapAnimalGenerateSource.BonusLevel)
        {
            _bounsMapBirds.Add(mapBird);
        }
        // A bird spawned while paused starts inactive, matching the other animals.
        mapBird.gameObject.SetActive(!_pause);
        return mapBird;
    }

    public void RemoveMapBird(MapAnimalGenerateSource source)
    {
        // Walks backwards because the overload below removes entries from _mapBirds during the
        // loop.
        for (int i = _mapBirds.Count - 1; i > -1; i--)
        {
            if (_mapBirds[i].MapAnimalGenerateSource == source)
            {
                RemoveMapBird(_mapBirds[i]);
            }
        }
    }

    public void RemoveMapBird(MapBird bird)
    {
        // Destroys the bird only when it was actually in the list.
        if (_mapBirds.Remove(bird))
        {
            Destroy(bird.gameObject);
        }
    }

    private void AddMapButterfly()
    {
        // Stops once there are as many butterflies as points; when the point array is null, no cap
        // applies.
        if (_mapButterflyPoints != null && _mapButterflyPoints.Length == _mapButterflys.Count)
        {
            MTDebug.LogError("[MapAnimalArea]AddMapButterfly: _mapButterflyPoints = " + _mapButterflyPoints + 
                ", _mapButterflyPoints.Length = " + _mapButterflyPoints.Length + ", name = " + gameObject.name);
            return;
        }

        MapButterfly butterfly = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/HopEnv/Default/HouseDefault/MapButterfly.prefab",
            true, true, true).GetComponent<MapButterfly>();
        TransformUtil.AddChild(butterflysHolder, butterfly.transform, false);
        butterfly.Init(this);
        _mapButterflys.Add(butterfly);
        butterfly.gameObject.SetActive(!_pause);
    }

    private void AddMapBee()
    {
        // Same cap as for butterflies, counted against the bee fly points.
        if (_mapBeeFlyPoints != null && _mapBeeFlyPoints.Length == _mapBees.Count)
        {
            MTDebug.LogError("[MapAnimalArea]AddMapBee: _mapBeeFlyPoints = " + _mapBeeFlyPoints +
                ", _mapBeeFlyPoints.Length = " + _mapBeeFlyPoints.Length + ", name = " + gameObject.name);
            return;
        }

        MapBee bee = AssetUtility.InstantiatePrefab("Assets/Art/AbResources/HopEnv/Default/HouseDefault/MapBee.prefab",
            true, true, true).GetComponent<MapBee>();
        TransformUtil.AddChild(beeHolder, bee.transform, false);
        bee.Init(this);
        _mapBees.Add(bee);
        bee.gameObject.SetActive(!_pause);
    }

    public void BirdsFlyToSouth(MapAnimalGenerateSource source)
    {
        // Only birds from the given source are redirected to southPoint.
        foreach (var bird in _mapBirds)
        {
            if(bird.MapAnimalGenerateSource == source)
            {
                bird.NextMapBirdPoint = southPoint;
            }
        }
    }

    /// <summary>
    /// Scans from a random offset to the end, then wraps to the start, and returns the first point
    /// that is not ignore, not southPoint and CanUse. Falls back to ignore when none qualify.
    /// Example: with 5 points and offset 3, the order is 3, 4, 0, 1, 2. The bird type must already
    /// have an entry in _mapBirdPoints.
    /// </summary>
    public MapBirdPoint GetRandomMapBirdPoint(MapBirdPoint ignore, BirdType birdType)
    {
        int offset = Random.Range(0, _mapBirdPoints[birdType].Count);
        for (int i = offset; i < _mapBirdPoints[birdType].Count; i++)
        {
            if (_mapBirdPoints[birdType][i] != ignore && _mapBirdPoints[birdType][i] != southPoint && _mapBirdPoints[birdType][i].CanUse)
            {
                return _mapBirdPoints[birdType][i];
            }
        }
        for (int i = 0; i < offset; i++)
        {
            if (_mapBirdPoints[birdType][i] != ignore && _mapBirdPoints[birdType][i] != southPoint && _mapBirdPoints[birdType][i].CanUse)
            {
                return _mapBirdPoints[birdType][i];
            }
        }
        return ignore;
    }

    public MapButterflyPoint GetRandomMapButterflyPoint(MapButterflyPoint ignore)
    {
        // Returns null when the area has no butterfly points; otherwise it uses the same
        // wrap-around scan as for birds.
        if (_mapButterflyPoints == null || _mapButterflyPoints.Length == 0)
        {
            return null;
        }
        int offset = Random.Range(0, _mapButterflyPoints.Length);
        for (int i = offset; i < _mapButterflyPoints.Length; i++)
        {
            if (_mapButterflyPoints[i] != ignore)
            {
                return _mapButterflyPoints[i];
            }
        }
        for (int i = 0; i < offset; i++)
        {
            if (_mapButterflyPoints[i] != ignore)
            {
                return _mapButterflyPoints[i];
            }
        }
        return ignore;
    }

    public MapBeeFlyPoint GetRandomMapBeePoint(MapBeeFlyPoint ignore)
    {
        // Returns null when there are no bee points; otherwise it uses the same wrap-around scan.
        if (_mapBeeFlyPoints == null || _mapBeeFlyPoints.Length == 0)
        {
            return null;
        }
        int offset = Random.Range(0, _mapBeeFlyPoints.Length);
        for (int i = offset; i < _mapBeeFlyPoints.Length; i++)
        {
            if (_mapBeeFlyPoints[i] != ignore)
            {
                return _mapBeeFlyPoints[i];
            }
        }
        for (int i = 0; i < offset; i++)
        {
            if (_mapBeeFlyPoints[i] != ignore)
            {
                return _mapBeeFlyPoints[i];
            }
        }
        return ignore;
    }

    public void UpdateActive()
    {
        // With no TaskId, the area is always shown; otherwise a missing user or task, or an
        // unfinished task, hides it.
        if (string.IsNullOrEmpty(TaskId))
        {
            gameObject.SetActive(true);
            return;
        }
        UserModel user = MapManager.Current.User;
        TaskInfo taskInfo = user == null ? null : user.GetTaskInfo(TaskId);
        if (taskInfo == null || taskInfo.Status != TaskStatus.Finish)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Returns true only when the state actually changes. Birds, butterflies and bees are switched
    /// on or off as objects, while terrestrial animals get their own PauseOrResume call.
    /// </summary>
    public bool PauseOrResume(bool pause)
    {
        if (_pause != pause)
        {
            _pause = pause;
            foreach (var bird in _mapBirds)
            {
                bird.gameObject.SetActive(!_pause);
            }
            foreach (var butterfly in _mapButterflys)
            {
                butterfly.gameObject.SetActive(!_pause);
            }
            foreach (var bee in _mapBees)
            {
                bee.gameObject.SetActive(!_pause);
            }
            if(_mapTerrestrialAnimals != null)
            {
                foreach (var anm in _mapTerrestrialAnimals)
                {
                    anm.PauseOrResume(pause);
                }
            }
            return true;
        }
        return false;
    }

    private void LateUpdate()
    {
        if (!Singleton<GameManager>.Instance.IsActiveMapScene())
        {
            return;
        }

        // Birds keep stepping while paused and receive the flag; the other animals stop stepping
        // until resumed.
        foreach (var bird in _mapBirds)
        {
            bird.Step(_pause);
        }

        if (_pause)
        {
            return;
        }
        
        foreach (var butterfly in _mapButterflys)
        {
            butterfly.Step();
        }
        foreach (var bee in _mapBees)
        {
            bee.Step();
        }
        if (_mapTerrestrialAnimals != null)
        {
            foreach (var anm in _mapTerrestrialAnimals)
            {
                anm.Step();
            }
        }
    }
}
