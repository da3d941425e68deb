/*
 * Pairs an element color with a count, which the constructor starts at one.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Random = UnityEngine.Random;
using Google.GData.Client;
using Google.GData.Spreadsheets;
using Facebook.Unity;

public struct ColorInfo {
  public ElementColor color;
  /// <summary>
  /// A default-constructed instance leaves this at zero.
  /// </summary>
  public int count;

  public ColorInfo(ElementColor color) {
    this.color = color;
    count = 1;
  }
}
