/*
 * Alert data extended with a badge count and the sprite shown beside it.
 */
using UnityEngine;
using Spine.Unity;

public class ConfirmBoxInfo : AlertInfo
{
    public int num;
    public Sprite icon;
}
