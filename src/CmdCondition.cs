/*
 * Serializable holder for an array of key names and an array of press styles.
 */
using UnityEngine;

[System.Serializable]
public class CmdCondition
{
    #region VARIABLES
    public string[] keyNames;
    public PressStyle[] pressStyle;
    #endregion
}
