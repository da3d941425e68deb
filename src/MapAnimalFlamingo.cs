/*
 * Adds nothing to MapAnimal2D; all of its behavior is inherited.
 */
using UnityEngine;

public class MapAnimalFlamingo : MapAnimal2D
{
}
