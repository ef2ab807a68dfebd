/*
 * Serializable buff record with a type, a multiplier, a duration and a plus flag; Gear copies it
 * field by field through the copy constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class Buffs
{
    public BuffType buffType;
    public bool isPlus = false;
    public float multValue = 1.5f;
    public float duration = 30f;

    public Buffs()
    {
        buffType = BuffType.None;
        multValue = 1.5f;
        duration = 30f;
        isPlus = false;
    }

    /// <summary>
    /// Copies all four fields into a new object, so a copied Gear never shares Buffs instances with
    /// its source.
    /// </summary>
    public Buffs(Buffs refBuff)
    {
        buffType = refBuff.buffType;
        multValue = refBuff.multValue;
        duration = refBuff.duration;
        isPlus = refBuff.isPlus;
    }
}
