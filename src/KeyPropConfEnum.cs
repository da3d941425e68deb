/*
 * Base prop config keys, key through initNum, numbered zero to six.
 */
using UnityEngine;

public enum KeyPropConfEnum
{
    key,
    id,
    type,
    num,
    price,
    unlockLv,
    initNum,
}
