/*
 * Configures a story location: a stat, note key, block descriptions for unbreakable, breakable and
 * entry blocks, block health, background tile and dialog lines.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;

public class StoryLocationDescription : LocationDescription
{
    [Header("Stats")]
    public SDK.Stat StatStoryRoom;

    [Space]
    public string NoteKey;
    public BlockDescription UnbreakableBlock;
    public BlockDescription DungeonBlock;
    /// <summary>
    /// Health given to both the breakable dungeon blocks and the entry block.
    /// </summary>
    public int BlockHealth;
    public TileBase BackGroundTile;
    public BlockDescription EnterToDungeon;

    public List<Dialog> DialogsKeys;

    public override void Validate()
    {
    }

    [Serializable]
    public class Dialog
    {
        public string Key;
        /// <summary>
        /// Marks whether this dialog line is spoken by the player.
        /// </summary>
        public bool IsPlayerSpeak;
    }
}
