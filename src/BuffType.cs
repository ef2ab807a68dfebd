/*
 * Lists buff kinds; None is 0, the default of an unset field.
 */
using UnityEngine;

public enum BuffType
{
	None,
	PhysicalArmor,
	MagicalArmor,
	PhysicalDamage, 
	MagicalDamage,
	CriticalDamage,
	CriticalChance,
	HealthRegeneration,
	KiRegeneration,
	ZeonRegeneration,
	LifeSteal
}
