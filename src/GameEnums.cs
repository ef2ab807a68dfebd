/// <summary>
/// Gameplay enums covering death effects, enemy lists, fades, flight heights, gear, improvements,
/// jumps, movement, messages, multipliers, characters, presses, random axes, shots, teleports and
/// triggers. Most count from 0 in order; GearType, JumpState and Movement start at -1.
/// </summary>
public enum DeathEffect
{
	Fade,
	Dissolve,
	Rim
}

public enum EnemyListType
{
	CommonList,
	EyesList,
	SwordList
}

public enum FadeInOutStatus
{
	In,
	Out,
	InOut,
	In_OutAfterCollision,
	InAfterCollision,
	OutAfterCollision,
	InOutAfterCollision
}

public enum FlyPosition
{
	Altura_Jugador,
	Altura_JugadorPlus,
	Altura_Inicial,
	Altura_InicialPlus,
	Altura_Carga,
	Altura_InicialBaja
}

public enum GearType
{
	/// <summary>
	/// All is -1, so Weapon is 0 and Other is 3.
	/// </summary>
	All = -1,
	Weapon,
	Artifact,
	Consumable,
	Other
}

public enum ImproveLink
{
	VIDA,
	KI,
	ZEON,
	PHYSIC_DMG,
	MAGIC_DMG,
	CRITICAL
}

public enum JumpState
{
	/// <summary>
	/// Grounded is -1 and GoingUp is 0, so an unset JumpState field reads as GoingUp, not Grounded.
	/// </summary>
	Grounded = -1,
	GoingUp,
	GoingDown
}

public enum Movement
{
	/// <summary>
	/// Against is -1 and None is 0, so default(Movement) is None; Special ends at 9.
	/// </summary>
	Against = -1,
	None,
	Towards,
	Pressed,
	PressNToward,
	TowardsClosest,
	PressNClosest,
	PointedPressedClosest,
	PointedPressed,
	PointedClosest,
	Special
}

public enum MsgStyle
{
	Timed,
	ForceIfNoHurt,
	ForceAlways
}

public enum MultType
{
	Exp,
	PickUp,
	PhysicalArmor,
	MagicalArmor,
	KiRegen,
	ZeonRegen,
	HealthRegen,
	Critical,
	CriticalDamage,
	PhysicalDamage,
	MagicalDamage
}

public enum PlayableCharacters
{
	Both,
	Bearer,
	Ergo,
	None
}

public enum PlayerNames
{
	Any,
	Bearer,
	Ergo,
	None,
	Nameless
}

public enum PressStyle
{
	ANY,
	DOWN,
	UP
}

public enum RandomMoveCoordinates
{
	None,
	XY,
	XZ,
	YZ,
	XYZ
}

public enum ShotType
{
	EnOrden,
	Aleatorio,
	PorRayo
}

public enum TeleportPlace
{
	None,
	RandomPoint,
	NearestPoint,
	FarestPoint,
	Closest2Player,
	Farest2Player,
	Special,
	Another
}

public enum TriggerMode
{
	Message,
	TriggerEnter,
	Enable,
	Start,
	Hit,
	Use
}
