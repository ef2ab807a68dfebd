using UnityEngine;

/// <summary>
/// Este tipo enumerado determina que elementos de ataque tiene el arma o ataque.
/// </summary>
public enum AttackType
{
	SOFT, 
	BREAKER, 
	HARD, 
	LAUNCHER, 
	NONE
}

//igual que para el ataque, para la defensa
public enum DefenseType
{
	Vulnerable, 
	Invulnerable, 
	Imparable, 
	Parable, 
	Acumulacion, 
	NoAcumulacion, 
	Parada, 
	NoParada, 
	QuitarTodo, 
	SoloErgo, 
	SoloBearer, 
	SoloRandom, 
	SoloAmbos, 
	Unbreakable, 
	Breakable, 
	Bloquea,//esto indica que un defensor se puede poner a Block
	NoBloquea
}

/// <summary>
/// PHYSICAL is the zero value, so an unset damage kind counts as physical.
/// </summary>
public enum DamageType
{
	PHYSICAL,
	MAGICAL,
	TRUEPHYSICAL,
	TRUEMAGICAL,
	TRUE
}
