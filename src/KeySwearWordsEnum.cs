/*
 * Eighteen two-letter swear word list keys; EN, JP and SV follow KR at 15–17.
 */
using UnityEngine;

public enum KeySwearWordsEnum
{
    FR,   
    DE,   
    IT,   
    ES,   
    PT,   
    NL,   
    TH,   
    TR,   
    PL,   
    RU,   
    AR,   
    IN,   
    NB,   
    TW,   
    KR,   
    EN,
    JP,
    SV,
}
