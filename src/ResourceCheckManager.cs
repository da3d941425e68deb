/*
 * Looks for every loaded Texture whose name contains a target substring, and logs an error when a
 * map-only texture is in memory during a level or a level-only one during the map. A coroutine can
 * drive the game through the map scene and then each level in turn. Before each next step it waits
 * until a check sets _finishCheck. Checks return early until Init or RunRobot has run Reset, which
 * sets _init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using QuabeRex.Actions;

using QuabeRex;

public class ResourceCheckManager : Singleton<ResourceCheckManager>
{
    string _textureName = string.Empty;

    bool _shouldInMap = false;

    bool _finishCheck = false;

    bool _init = false;

    int _beginLevel = 1;

    public void Init(string texName)
    {
        Reset();
        
        _textureName = texName;
        // The string form must match the name given to StartCoroutine, so this stops a robot that
        // is already running.
        StopCoroutine("DelayRunRobot");
    }

    #region check texture
    public void RunRobot(int beginLevel)
    {
        Reset();
        _beginLevel = beginLevel;

        StartCoroutine("DelayRunRobot");
    }

    void Reset()
    {
        _init = true;
        DelayCheckTextureInMemory();

        // This is cleared after the immediate check, so that check's completion cannot satisfy the
        // robot's first wait.
        _finishCheck = false;

    }

    IEnumerator DelayRunRobot()
    {
        if (string.IsNullOrEmpty(_textureName))
        {
            yield break;
        }
        // Each pass loads the map, then one level, and waits for a check plus one second after
        // each load; for example, begin level 3 with 5 opened levels gives three rounds.
        while (_beginLevel <= LevelSetConfig.Current.MaxOpenedLevel)
        {
            _finishCheck = false;
            GameManager.Instance.GotoMapScene(TrackChangeMapActionType.FreshScene);
            while (!_finishCheck)
            {
                yield return null;
            }
            yield return new WaitForSeconds(1.0f);

            _finishCheck = false;
            GameManager.Instance.GotoLevelScene(_beginLevel);
            while (!_finishCheck)
            {
                yield return null;
            }
            yield return new WaitForSeconds(1.0f);

            _beginLevel += 1;
        }
    }

    public void CheckTextureInMemory()
    {

        this.gameObject.RunActions(new MTDelayTime(3.0f), new MTCallFunc(() => { DelayCheckTextureInMemory(); }));
    }

    void DelayCheckTextureInMemory()
    {
        if (!_init)
        {
            return;
        }

        if (string.IsNullOrEmpty(_textureName))
        {
            return;
        }

        string[] paths = _textureName.Split('|');
        // For "0|name", only the map may hold the texture; any other first segment means only
        // levels may. The last segment is the substring to match. With no '|', for example "bar",
        // the single segment serves as both the flag and the name.
        _shouldInMap = paths[0] == "0" ? true : false;
        string texName = paths[paths.Length - 1];


        string c = GameManager.Instance.isMapScene() ? "Map" : "Level";

        var objects = Resources.FindObjectsOfTypeAll(typeof(Texture));

        foreach (Object o in objects)
        {
            string name = o.name;
            if (name.Contains(texName))
            {
                if (_shouldInMap && c == "Level")
                {
                    MTDebug.LogErrorFormat("{0} should not in Level.........", name);
                }
                else if (!_shouldInMap && c == "Map")
                {
                    MTDebug.LogErrorFormat("{0} should not in Map.........", name);
                }
            }
        }

        _finishCheck = true;

    }
    #endregion

}
