using UnityEngine;

/// <summary>
/// There is no zero value, so an uninitialized E_DLevel holds 0 and matches none of the named
/// entries.
/// </summary>
public enum E_DLevel//para dificultad, dificultad fácil es uno, no existe el 0,
{
	EASY = 1,
	MEDIUM = 2,
	NEWGAMEPLUS = 3
}
