/*
 * Prop config set 1 keys, key through initNum, numbered zero to six.
 */
using UnityEngine;

public enum KeyPropConf1Enum
{
    key,
    id,
    type,
    num,
    price,
    unlockLv,
    initNum,
}
