/*
 * TLD feedback keys: roomProgress is set explicitly to zero, FeedBackContent is one.
 */
using UnityEngine;

public enum KeyTLDActivityFeedBackEnum
{
    roomProgress = 0,   
    FeedBackContent,   
}
