/*
 * Declares a grid element type that adds nothing to Element, so all its behavior is inherited.
 */
using UnityEngine;
using System.Collections;using System.Collections.Generic;

public class ElementRedCarpetRolls : Element {
    
}
