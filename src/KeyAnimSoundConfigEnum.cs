/*
 * Animation sound config keys: audioClipName is zero, isLoop is one.
 */
using UnityEngine;

public enum KeyAnimSoundConfigEnum
{
    audioClipName,   
    isLoop,   
}
