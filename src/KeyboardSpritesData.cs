/*
 * Asset mapping keyboard keys to icon sprites. KeySprites builds a new dictionary on every read
 * and throws if a key is listed twice.
 */
using Balance;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;


public class KeyboardSpritesData : BalanceObject
{
    [System.Serializable]
    private class KeySprite
    {
        public Key Key;
        public Sprite Sprite;
    }

    [SerializeField] List<KeySprite> Sprites;

    public IDictionary<Key, Sprite> KeySprites => Sprites.ToDictionary(x => x.Key, y => y.Sprite);
}
