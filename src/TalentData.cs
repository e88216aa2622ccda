/*
 * Serializable entry that places a talent on a branch's grid and lists the talents it unlocks and
 * locks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TalentData 
{
   public TalentDescription Talent; 
   public Vector2Int Position; 
   public List<TalentDescription> Unlocks; 
   public List<TalentDescription> Locks; 
}
