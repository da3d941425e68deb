using UnityEngine;

/// <summary>
/// Marks a part of a map character's art that a cutscene may hide or take away with it.
/// </summary>
public class CharactorSlice : MonoBehaviour
{
}
