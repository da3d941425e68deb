using UnityEngine;

/// <summary>
/// Bird weight config keys: BirdsName is zero, Weights is one.
/// </summary>
public enum KeyBirdsWeightsEnum
{
    BirdsName,   
    Weights,   
}
