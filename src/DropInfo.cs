/*
 * Serializable pair of drop chance and item code, whose default is -1.
 */
using System;

[Serializable]
public class DropInfo
{
    public float dropChance;
    public int itemCode= -1;
}
