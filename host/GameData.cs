// The inspector data of PersistentData (jobs.md §0.1), which lived in the game's scenes and is not
// in the project: key bindings under the names the code reads, one gear entry per id and one
// sphere per skill. Plainest working form: names, default keys and ids, no tuning.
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

	public static Gear[] AllGear()
	{
		return Enumerable.Range(0, GearCount).Select(i => new Gear { id = i, name = "gear" + i, gearType = GearType.Other, buffs = new Buffs[0] }).ToArray();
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
