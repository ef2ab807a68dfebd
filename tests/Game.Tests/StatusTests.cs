// Status effects on the player (from hits, IA messages and LevelEnemies' messages),
// buffs (animation messages and consumables) and their expiry, and regeneration in
// LevelEnemies.Update; in a level built by Scene.BuildLevel, with DamageTests' builders.
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Icon = BarManager.IconTypes;

public class StatusTests : GameTest
{
	/// <summary>
	/// Attacks are placed at this point, one unit above the player's origin, so that they overlap
	/// the player.
	/// </summary>
	static readonly Vector3 PlayerBody = new Vector3(0f, 1f, 0f);

	static bool Shown(Icon icon)
	{
		return BarManager.Instance.icons[(int)icon].activeSelf;
	}

	static Icon[] ShownIcons()
	{
		// The icons come back in the enum's declared order, so the expected arrays are written in
		// that order.
		return Enum.GetValues(typeof(Icon)).Cast<Icon>().Where(Shown).ToArray();
	}

	static bool Flag(PlayerAttributes p, string effect)
	{
		switch (effect)
		{
			case "confuses": return p.Confused;
			case "seals": return p.Sealed;
			case "hpPoison": return p.Poisoned;
			case "kiPoison": return p.KiDrain;
			// Any effect name not listed above, "zeonPoison" among them, reads the zeon drain
			// flag.
			default: return p.ZeonDrain;
		}
	}

	[Theory]
	[InlineData("hpPoison", Icon.Poison, 15f)]
	[InlineData("confuses", Icon.Confusion, 10f)]
	[InlineData("seals", Icon.Seal, 10f)]
	[InlineData("kiPoison", Icon.PoisonKi, 16f)]
	[InlineData("zeonPoison", Icon.PoisonZeon, 16f)]
	public void AStatusHitSetsItsFlagAndIconForItsDurationThenEnds(string effect, Icon icon, float seconds)
	{
		// Each row forces one effect on a 100-damage hit, which leaves 19900 health. The flag and
		// the single icon must still be there 0.1 seconds before the duration ends. HP poison then
		// takes 60 ticks of 50, so health ends at 16900.
		LevelEnemies lvl = DamageTests.Level();
		PlayerAttributes player = DamageTests.Player(lvl);
		DamageTests.Attack("Player", 100f, PlayerBody, a =>
		{
			a.forceHpPoison = effect == "hpPoison";
			a.forceConfuses = effect == "confuses";
			a.forceSeals = effect == "seals";
			a.forceKiPoison = effect == "kiPoison";
			a.forceZeonPoison = effect == "zeonPoison";
		});
		Engine.Step();

		Assert.True(Flag(player, effect));
		Assert.Equal(new[] { icon }, ShownIcons());
		Assert.True(player.InAlteredState());
		Engine.Run(seconds - 0.1f);
		Assert.True(Flag(player, effect));
		// A wait ends on the first frame at or past it, so HP poison's 60 ticks run a frame long each.
		Assert.True(Engine.RunUntil(() => !Flag(player, effect), 1.2f));
		Assert.Equal(effect == "hpPoison" ? 19900f - 60 * 50f : 19900f, player.Health);
		Assert.Empty(ShownIcons());
		Assert.False(player.InAlteredState());
	}

	[Theory]
	[InlineData("PoisonPlayer", "hpPoison", Icon.Poison)]
	[InlineData("ConfusePlayer", "confuses", Icon.Confusion)]
	[InlineData("SealPlayer", "seals", Icon.Seal)]
	[InlineData("KiPoisonPlayer", "kiPoison", Icon.PoisonKi)]
	[InlineData("ZeonPoisonPlayer", "zeonPoison", Icon.PoisonZeon)]
	public void AnEnemysMessageStartsTheEffect(string message, string effect, Icon icon)
	{
		LevelEnemies lvl = DamageTests.Level();
		// The enemy is the sender, and the effect lands on the active player that the level
		// registers.
		DamageTests.Enemy(3f).SendMessage(message);
		Engine.Step();
		Assert.True(Flag(DamageTests.Player(lvl), effect));
		Assert.Equal(new[] { icon }, ShownIcons());
	}

	/// <summary>The attack leaves its target and enters it again, able to hit it once more.</summary>
	static void HitAgain(AttackInfo attack)
	{
		// Moving the attack far away and back makes it leave and enter the player's collider again
		// after its hits are cleared.
		attack.ResetHits();
		attack.transform.position = Vector3.one * 50f;
		Engine.Step();
		attack.transform.position = PlayerBody;
		Engine.Step();
	}

	[Fact]
	public void ASecondConfusingHitRestartsTheTenSeconds()
	{
		LevelEnemies lvl = DamageTests.Level();
		PlayerAttributes player = DamageTests.Player(lvl);
		AttackInfo attack = DamageTests.Attack("Player", 100f, PlayerBody, a => a.forceConfuses = true);
		Engine.Step();
		Engine.Run(6f);
		HitAgain(attack);
		Engine.Run(9.5f);
		Assert.True(player.Confused);
		Assert.True(Shown(Icon.Confusion));
		Engine.Run(0.7f);
		Assert.False(player.Confused);
	}

	/// <summary>LevelEnemies' HP poison (HpPoisonOn/Off messages) shows and clears the
	/// Poison icon, and leaves a running Ki poison's icon alone.</summary>
	[Fact]
	public void TheLevelsHpPoisonShowsAndClearsThePoisonIconNotTheKiPoisonOne()
	{
		LevelEnemies lvl = DamageTests.Level();
		PlayerAttributes player = DamageTests.Player(lvl);
		lvl.SendMessage("KiPoisonOn");
		lvl.SendMessage("HpPoisonOn");
		Engine.Run(1f);
		Assert.Equal(new[] { Icon.Poison, Icon.PoisonKi }, ShownIcons());
		// One second of the level's HP poison takes four ticks of 50. After "HpPoisonOff", health
		// stays at 19800 and only the ki poison icon remains.
		Assert.Equal(20000f - 4 * 50f, player.Health);

		lvl.SendMessage("HpPoisonOff");
		Engine.Run(1f);
		Assert.Equal(new[] { Icon.PoisonKi }, ShownIcons());
		Assert.Equal(20000f - 4 * 50f, player.Health);
	}

	[Fact]
	public void PoisonNeverKills()
	{
		LevelEnemies lvl = DamageTests.Level();
		PlayerAttributes player = DamageTests.Player(lvl);
		// 120 health less four ticks of 50 would go below zero. The poison stops at 1 instead and
		// the player stays alive.
		player.Health = 120f;
		lvl.SendMessage("HpPoisonOn");
		Engine.Run(1f);
		Assert.Equal(1f, player.Health);
		Assert.False(player.IsDead);
	}

	/// <summary>The dizzy condition's state (the bearer's "dizzy", as a transition enters it) shows
	/// the dizzy icon, and leaving it hides the icon.</summary>
	[Fact]
	public void ADizzyHitMakesThePlayerDizzyForItsSecondsShowingItsIconAndAPlainHitEndsIt()
	{
		LevelEnemies lvl = DamageTests.Level();
		PlayerAttributes player = DamageTests.Player(lvl);
		Animator animator = lvl.PlayerGObj.GetComponent<Animator>();
		// The dizzy hit lasts two seconds. Entering the "dizzy" state by hand stands for the
		// transition the bool would trigger, so the icon can show.
		AttackInfo dizzy = DamageTests.Attack("Player", 100f, PlayerBody, a => a.forceDizzy = 2f);
		Engine.Step();
		Assert.True(player.InDizzy());
		Assert.True(animator.GetBool("dizzy"));
		animator.Enter("dizzy", 1f);
		Engine.Run(1.9f);
		Assert.True(animator.GetBool("dizzy"));
		Assert.True(BarManager.Instance.dizzyIcon.activeSelf);
		// At 2.1 seconds the dizziness and the bool have ended, but the icon stays until the
		// animator leaves the "dizzy" state.
		Engine.Run(0.2f);
		Assert.False(player.InDizzy());
		Assert.False(animator.GetBool("dizzy"));
		animator.Enter("IdleRun", 1f);
		Engine.Step();
		Assert.False(BarManager.Instance.dizzyIcon.activeSelf);

		HitAgain(dizzy);
		Assert.True(player.InDizzy());
		// A hit with no effect ends a running dizziness at once.
		DamageTests.Attack("Player", 100f, PlayerBody);
		Engine.Step();
		Assert.False(player.InDizzy());
		Assert.False(animator.GetBool("dizzy"));
	}

	/// <summary>The buff PersistentData holds behind icon.</summary>
	static float Buff(PersistentData p, Icon icon)
	{
		switch (icon)
		{
			case Icon.PDef: return p.GetFArmorBuff;
			case Icon.MDef: return p.GetMArmorBuff;
			case Icon.PDmg: return p.GetFDamageBuff;
			case Icon.MDmg: return p.GetMDamageBuff;
			case Icon.CritDmg: return p.GetCritDmgBuff;
			case Icon.CritChance: return p.GetCritChanceBuff;
			case Icon.LifeRegen: return p.GetHealthRegenBuff;
			case Icon.KiRegen: return p.GetKiRegenBuff;
			case Icon.ZeonRegen: return p.GetZeonRegenBuff;
			// Icon.LifeSteal, and any icon not listed above, maps to the life steal buff.
			default: return p.GetLifeStealBuff;
		}
	}

	[Theory]
	[InlineData("PowerUpAttackPlus", Icon.PDmg, 1.5f, 1f, 30f)]
	[InlineData("PowerUpMAttack", Icon.MDmg, 1.25f, 1f, 30f)]
	[InlineData("PowerUpArmor", Icon.PDef, 1.3f, 1f, 30f)]
	[InlineData("HardHurtArmors", Icon.MDef, 1.3f, 1f, 2.5f)]
	[InlineData("PowerUpCritPlus", Icon.CritChance, 0.25f, 0f, 30f)]
	[InlineData("PowerUpCritDam", Icon.CritDmg, 0.5f, 0f, 30f)]
	[InlineData("PowerUpLife", Icon.LifeRegen, 0.4f, 0f, 20f)]
	[InlineData("PowerUpKi", Icon.KiRegen, 0.5f, 0f, 30f)]
	[InlineData("PowerUpZeon", Icon.ZeonRegen, 0.5f, 0f, 30f)]
	[InlineData("LifeSteal", Icon.LifeSteal, 3f, 0f, 30f)]
	public void AnAnimationBuffRaisesItsMultiplierUntilItsIconTimerPasses(string message, Icon icon, float value, float neutral, float seconds)
	{
		LevelEnemies lvl = DamageTests.Level();
		PersistentData pData = PersistentData.pData;
		// Each message sets its buff to value. Only messages ending in "Plus" show the plus icon.
		// The buff holds until 0.1 seconds before its duration ends and is back at neutral by 0.1
		// seconds after. The duration is 2.5 seconds for "HardHurtArmors" and 20 or 30 seconds for
		// the others.
		lvl.PlayerGObj.SendMessage(message);
		Engine.Step();
		Assert.Equal(value, Buff(pData, icon));
		Assert.True(Shown(icon));
		Assert.Equal(message.EndsWith("Plus"), BarManager.Instance.plusIcons[(int)icon].activeSelf);

		// The 0.05 second step keeps the frames fine enough to tell the 0.2 second window around
		// the end apart.
		Engine.Run(seconds - 0.1f, 0.05f);
		Assert.Equal(value, Buff(pData, icon));
		Engine.Run(0.2f);
		Assert.Equal(neutral, Buff(pData, icon));
		Assert.Empty(ShownIcons());
	}

	[Fact]
	public void ABuffKeepsTheStrongerValueAndTheLaterEnd()
	{
		LevelEnemies lvl = DamageTests.Level();
		PersistentData pData = PersistentData.pData;
		// With "DodgeDamages" also sent, the physical damage buff still reads 1.5 after two
		// seconds and the magical one stays at 1.
		lvl.PlayerGObj.SendMessage("PowerUpAttack");
		lvl.PlayerGObj.SendMessage("DodgeDamages");
		Engine.Run(2f);
		Assert.Equal(1.5f, pData.GetFDamageBuff);
		Assert.True(Shown(Icon.PDmg));
		Assert.Equal(1f, pData.GetMDamageBuff);
	}

	[Fact]
	public void AConsumableHeldForASecondGivesItsBuffsForTheirDuration()
	{
		LevelEnemies lvl = DamageTests.Level();
		PersistentData pData = PersistentData.pData;
		Gear item = pData.allGear[55];
		pData.AddToInventory(55);
		pData.assignedConsumable[0] = 55;

		// The buff is not given after 0.9 seconds of holding and is given by 1.1 seconds, using up
		// the one copy. It lasts about 30 seconds from that point: it is still shown after 29.8
		// more seconds and gone after 0.3 more.
		Input.SetKey(KeyCode.Z, true);
		Engine.Run(0.9f);
		Assert.Equal(0f, pData.GetLifeStealBuff);
		Engine.Run(0.2f);
		Input.SetKey(KeyCode.Z, false);
		Assert.Equal(1.5f, pData.GetLifeStealBuff);
		Assert.Equal(0, item.amount);
		Engine.Run(29.8f);
		Assert.True(Shown(Icon.LifeSteal));
		Engine.Run(0.3f);
		Assert.Equal(0f, pData.GetLifeStealBuff);
		Assert.False(Shown(Icon.LifeSteal));
	}

	/// <summary>One second of LevelEnemies.Update with the player (the bearer, or the ergo) at
	/// 10000 HP and 5000 ki and zeon, and the inactive character at 10000 HP: the change of each.
	/// Only the ergo's own regeneration sphere speeds it up while inactive.</summary>
	[Theory]
	[InlineData("none", 0f, 20f, 25f)]
	[InlineData("healthRegenGear", 4f, 20f, 25f)]
	[InlineData("lifeRegenBuff", 8f, 20f, 25f)]
	[InlineData("kiRegenBuff", 0f, 30f, 25f)]
	[InlineData("kiPoison", 0f, -40f, 25f)]
	[InlineData("potion", 100f, 20f, 25f)]
	[InlineData("regenOutSphere", 0f, 20f, 50f)]
	[InlineData("ergoActive", 0f, 20f, 25f)]
	[InlineData("poisonedPlayer", -1200f, 20f, 25f)]
	public void RegenerationPerSecond(string rule, float hp, float ki, float inactiveHp)
	{
		LevelEnemies lvl = DamageTests.Level();
		PersistentData pData = PersistentData.pData;
		if (rule == "ergoActive") lvl.UseCharacter(false);
		PlayerAttributes player = DamageTests.Player(lvl);
		// The inactive character is whichever of the bearer and the ergo is not in use.
		PlayerAttributes inactive = (rule == "ergoActive" ? lvl.GetBearer() : lvl.GetErgo()).GetComponent<PlayerAttributes>();
		player.Health = inactive.Health = 10000f;
		// Ki and zeon are lowered by 5000 to the starting values that the summary gives.
		player.AddKi(-5000f);
		player.AddZeon(-5000f);
		switch (rule)
		{
			case "healthRegenGear":
				pData.setGear(21, 2, true);
				break;
			case "lifeRegenBuff": player.SendMessage("PowerUpLife"); break;
			case "kiRegenBuff": player.SendMessage("PowerUpKi"); break;
			case "kiPoison": lvl.SendMessage("KiPoisonOn"); break;
			case "potion": pData.HealEffect(9f, 900f); break;
			// Both cases set the ergo's ERegenOut sphere. Raising inactive healing from 25 to 50
			// happens only when the ergo is the inactive one.
			case "regenOutSphere":
			case "ergoActive": pData.FindSphere(ImproveSkill.ERegenOut).nivel = 1; break;
			case "poisonedPlayer": lvl.playerPoisoned = PlayerNames.Bearer; break;
		}

		Engine.Run(1f);

		// The base rates per second are: health unchanged, ki +20, zeon +20 and inactive health
		// +25. Gear 21 adds 4 and the life buff 8. The ki buff takes ki to +30 and ki poison to
		// -40. HealEffect(9, 900) adds 100 a second, and a poisoned bearer loses 1200.
		Assert.Equal(10000f + hp, player.Health, 0);
		Assert.Equal(5000f + ki, player.KiPower, 0);
		Assert.Equal(5020f, player.Zeon, 0);
		Assert.Equal(10000f + inactiveHp, inactive.Health, 0);
	}
}
