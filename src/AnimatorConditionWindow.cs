/*
 * Serializable condition record: type, operation, and int, string, bool operands defaulting to 0,
 * empty, true.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AnimatorConditionWindow
{
	public AnimCndType variableType;
	public SwitchValue mathOperation;
	public int variableInt = 0;
	public string variableName = string.Empty;
	public bool variableBool = true;
	public AnimatorConditionWindow()
	{
	}
}
