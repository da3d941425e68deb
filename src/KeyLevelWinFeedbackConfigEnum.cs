/*
 * Level win feedback config has one key, cutscene, valued zero.
 */
using UnityEngine;

public enum KeyLevelWinFeedbackConfigEnum
{
    cutscene,   
}
