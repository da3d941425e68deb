using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The cheat panel's auto play: plays the cutscenes named in the cheat's input (separated by
/// commas) one after another through CutsceneManager, and again from the first while loop is on.
/// The cheat view's robot switch shows while it loops and turns the loop off.
/// </summary>
public class CutsceneSim : MonoBehaviour
{
    public static CutsceneSim Instance { get; private set; }

    public bool loop;

    private string[] _cutsceneNames = new string[0];

    public static void StartPlay(string cutsceneNames)
    {
        if (Instance == null)
        {
            GameObject go = new GameObject("CutsceneSim");
            DontDestroyOnLoad(go);
            Instance = go.AddComponent<CutsceneSim>();
        }
        Instance._cutsceneNames = (cutsceneNames ?? string.Empty).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        Instance.loop = Instance._cutsceneNames.Length > 0;
        Instance.StopAllCoroutines();
        Instance.StartCoroutine(Instance.PlayAll());
        if (Cheat.Current != null)
        {
            Cheat.Current.UpdateActive();
        }
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private IEnumerator PlayAll()
    {
        while (loop)
        {
            for (int i = 0; i < _cutsceneNames.Length && loop; ++i)
            {
                if (CutsceneManager.Current == null)
                {
                    loop = false;
                    break;
                }
                CinemaDirector.Cutscene cutscene = CutsceneManager.Current.Play(_cutsceneNames[i].Trim(), CutsceneStartType.Event, false);
                while (cutscene != null && cutscene.State != CinemaDirector.Cutscene.CutsceneState.Inactive)
                {
                    yield return null;
                }
                yield return null;
            }
        }
        if (Cheat.Current != null)
        {
            Cheat.Current.UpdateActive();
        }
    }
}
