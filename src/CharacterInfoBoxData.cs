/*
 * Carries a character id and highlight flag to the character info popup.
 */
using UnityEngine;

public class CharacterInfoBoxData
{
    public string cid;
    public bool highLight;

    public CharacterInfoBoxData(string cid, bool highLight)
    {
        this.cid = cid;
        this.highLight = highLight;
    }
}
