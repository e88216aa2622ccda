/*
 * Asset mapping mouse buttons to icon sprites. MouseSprites builds a fresh dictionary on each
 * access, and ToDictionary throws if a button is listed twice.
 */
using Balance;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem.LowLevel;

public class MouseSpritesData : BalanceObject
{
    [System.Serializable]
    private class MouseSprite
    {
        public MouseButton Key;
        public Sprite Sprite;
    }

    [SerializeField] List<MouseSprite> Sprites;

    public IDictionary<MouseButton, Sprite> MouseSprites
    {
        get
        {
            return Sprites.ToDictionary(x => x.Key, y => y.Sprite);
        }
    }
}
