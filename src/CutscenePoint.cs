using System.Collections.Generic;
using CinemaDirector;
using UnityEngine;

/// <summary>
/// A place on the map (tagged "CutscenePoint") where a character walks to play one of its cutscenes.
/// </summary>
public class CutscenePoint : MonoBehaviour
{
    public List<Cutscene> Cutscenes = new List<Cutscene>();
}
