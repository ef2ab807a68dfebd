/// <summary>
/// Difficulty multipliers. The first three tables are indexed by E_DLevel minus one (EASY,
/// MEDIUM, NEWGAMEPLUS); the messenger tables by the dead-messenger count, 0 to 5.
/// The values are chosen, not the original tuning.
/// </summary>
public static class DifficultyIndexes {
	public static float[] EnemiesHpModifier = new float[] { 0.75f, 1f, 1.5f };
	public static float[] DificultyDamageModifier = new float[] { 0.5f, 1f, 1.5f };
	public static float[] SoulRecoveryModifier = new float[] { 1.5f, 1f, 0.75f };
	public static float[] DeadMessengersEnemyDefense = new float[] { 0f, 0.2f, 0.4f, 0.6f, 0.8f, 1f };
	public static float[] DeadMessengersEnemyDamage = new float[] { 0f, 0.1f, 0.2f, 0.3f, 0.4f, 0.5f };
}
