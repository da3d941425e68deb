/*
 * Google Play config has one key, taskId, valued zero.
 */
using UnityEngine;

public enum KeyGooglePlayEnum
{
    taskId,   
}
