/*
 * Level failed feedback config has one key, cutscene, valued zero.
 */
using UnityEngine;

public enum KeyLevelFailedFeedbackConfigEnum
{
    cutscene,   
}
