// The inspector data of PersistentData, which lived in the game's scenes and is not
// in the project: key bindings under the names the code reads, one gear entry per id and one
// sphere per skill. Plainest working form: names, default keys and ids; the gear's values are
// chosen, not the original tuning.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GameData
{
	public const int GearCount = 110;

	static readonly string[] keyNames =
	{
		"up", "down", "left", "right", "attack", "jump", "dodge", "transformation", "nexttarget", "restorecamera",
		"inventory", "map", "skill0", "skill1", "skill2", "skill3", "use1", "use2", "use3", "use4"
	};
	static readonly KeyCode[] keys =
	{
		KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D, KeyCode.Mouse0, KeyCode.Space, KeyCode.LeftShift, KeyCode.E, KeyCode.Tab, KeyCode.R,
		KeyCode.I, KeyCode.M, KeyCode.Alpha1, KeyCode.Alpha2, KeyCode.Alpha3, KeyCode.Alpha4, KeyCode.Z, KeyCode.X, KeyCode.C, KeyCode.V
	};
	static readonly string[] pads =
	{
		"+Axis7", "-Axis7", "-Axis6", "+Axis6", "2", "0", "1", "3", "9", "8", "6", "14", "4", "5", "+Axis3", "-Axis3", "10", "11", "12", "13"
	};

	/// <summary>The skills the preset spheres unlock (PresetSkills), those the player prefabs'
	/// states allow (Scene.Moves); "airbeam" is an air skill.</summary>
	static readonly Dictionary<ImproveSkill, string> skills = new Dictionary<ImproveSkill, string>
	{
		{ ImproveSkill.BAirBeam, "airbeam" }, { ImproveSkill.BAssault, "assaultbegin" }, { ImproveSkill.BMagicBeam, "beam3" },
		{ ImproveSkill.EAirBeam, "airbeam" }, { ImproveSkill.EAssault, "assaultbegin" }, { ImproveSkill.ELauncher, "launcher" }
	};

	public static KeyCommand[] Keys()
	{
		return keyNames.Select((n, i) => new KeyCommand { name = n, primaryKey = keys[i], padKey = pads[i] }).ToArray();
	}

	/// <summary>What the consumables 40-45 give, and the artifacts' specials in Gear's order.</summary>
	static readonly Action<Gear>[] gives =
	{
		g => g.onConsumeHP = 5000f, g => g.onConsumeKi = 5000f, g => g.onConsumeZeon = 5000f, g => g.onConsumeExp = 1000f,
		g => g.onConsumeSouls = 1000, g => g.resetSkills = true
	};
	static readonly Action<Gear>[] specials =
	{
		g => g.soulUp = true, g => g.healthRegen = true, g => g.kiRegen = true, g => g.zeonRegen = true,
		g => g.resFisica = true, g => g.resMagica = true, g => g.resUp = true, g => g.expUp = true
	};

	/// <summary>The gear table, one entry per id (values chosen, not the original tuning): weapons
	/// 0-19 and artifacts 20-39 in five tiers of four, 1000 coins a tier, a weapon adding 0.1 a tier
	/// to both damages (from 1.1), 10 % critical chance and 50 % critical damage, an artifact 0.05 a
	/// tier to both armours (from 0.05) and one special; consumables 40-55 (5000 health, ki or zeon,
	/// 1000 exp or souls, the skill reset, then the 30 s buff of each type); key items from 56,
	/// neither bought nor sold (64 the wanderers' key, 65 the memory, 98 the shop's tier), and the
	/// search orb at 107, a consumable with special 0 that stays until the orb is found.</summary>
	public static Gear[] AllGear()
	{
		return Enumerable.Range(0, GearCount).Select(id =>
		{
			Gear g = new Gear { id = id, name = "gear" + id, buffs = new Buffs[0], tier = id < 40 ? id % 20 / 4 : 0 };
			g.coste = 1000 * (g.tier + 1);
			if (id < 20)
			{
				g.gearType = GearType.Weapon;
				g.physicDamage = g.magicDamage = 1.1f + 0.1f * g.tier;
				g.critical = 1.1f;
				g.criticalDmg = 1.5f;
			}
			else if (id < 40)
			{
				g.gearType = GearType.Artifact;
				g.pArmor = g.mArmor = 0.05f * (g.tier + 1);
				specials[(id - 20) % 8](g);
			}
			else if (id < 56 || id == 107)
			{
				g.gearType = GearType.Consumable;
				if (id < 46) gives[id - 40](g);
				else if (id < 56) g.buffs = new[] { new Buffs { buffType = (BuffType)(id - 45) } };
				else
				{
					g.consumeSpecial = 0;
					g.destroyedOnConsume = false;
				}
			}
			else
			{
				g.gearType = GearType.Other;
				g.keyItem = true;
				g.maxBuyableItems = 0;
				g.canBeSold = false;
			}
			return g;
		}).ToArray();
	}

	public static LvlImprove[] Spheres()
	{
		return Enum.GetValues(typeof(ImproveSkill)).Cast<ImproveSkill>().Where(s => s != ImproveSkill.TOTAL).Select(s =>
		{
			string n = s.ToString();
			LvlImprove l = new LvlImprove
			{
				skill = s,
				unlockedSkill = skills.ContainsKey(s) ? skills[s] : string.Empty,
				isAir = skills.ContainsKey(s) && skills[s] == "airbeam",
				lvlReq = new[] { 1 },
				linkDependencia = new ImproveLink[0],
				player = n.StartsWith("B") ? PlayerNames.Bearer : n.StartsWith("E") ? PlayerNames.Ergo : n.StartsWith("N") && s != ImproveSkill.None ? PlayerNames.Nameless : PlayerNames.Any
			};
			l.Reset();
			return l;
		}).ToArray();
	}

	public static void Fill(PersistentData pd)
	{
		pd.currentVersion = 1f;
		pd.keysInfo = Keys();
		pd.allGear = AllGear();
		pd.SphereTable = Spheres();
	}
}
