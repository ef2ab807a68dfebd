/*
 * Two condition kinds: Switch is 0, the default, and Item is 1.
 */
using UnityEngine;

public enum ConditionType
{
	Switch,
	Item
}
