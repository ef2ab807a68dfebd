/*
 * Serializable record naming a switch, its trigger style and threshold value.
 */
using System;

[System.Serializable]
public class Switch
{
	public SwitchTriggerStyle triggerStyle;
	public E_PSwitchs switchCode = E_PSwitchs.PS_NULL;
	public int triggerValue=1;
}
