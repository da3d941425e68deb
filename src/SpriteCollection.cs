/*
 * Builds a name-keyed lookup of the serialized sprites once per enable; a later sprite sharing a
 * name overwrites the earlier one.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu]
public class SpriteCollection : ScriptableObject {
    [SerializeField]
    private Sprite[] _sprites;

    public Dictionary<string, Sprite> Sprites { get; private set; }

    private void OnEnable() {
        if (Sprites == null) {
            Sprites = new Dictionary<string, Sprite>(_sprites.Length);
            foreach (var sprite in _sprites) {
                Sprites[sprite.name] = sprite;
            }
        }
    }
}
