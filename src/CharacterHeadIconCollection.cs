using UnityEngine;

/// <summary>
/// The head pictures of the characters of the character info screen (the prefab
/// "CharacterInfoHead/CharacterHeadIcons"), by the characters' screen order, and the material
/// that turns a locked character's picture into a silhouette.
/// </summary>
public class CharacterHeadIconCollection : MonoBehaviour
{
    public Sprite[] headIcons = new Sprite[0];
    /// <summary>Pictures for locked characters, by the same order; where none is set, the head itself.</summary>
    public Sprite[] lockedHeadIcons = new Sprite[0];
    public Material silhouetteMat;

    public Sprite GetHeadIcon(int screenIndex, bool isLocked)
    {
        if (isLocked && screenIndex >= 0 && screenIndex < lockedHeadIcons.Length && lockedHeadIcons[screenIndex] != null)
        {
            return lockedHeadIcons[screenIndex];
        }
        return screenIndex >= 0 && screenIndex < headIcons.Length ? headIcons[screenIndex] : null;
    }
}
