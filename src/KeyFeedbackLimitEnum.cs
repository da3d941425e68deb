/*
 * Feedback limit config has one key, stringKeys, valued zero.
 */
using UnityEngine;

public enum KeyFeedbackLimitEnum
{
    stringKeys,   
}
