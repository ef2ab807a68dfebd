using UnityEngine;
using System;

[System.Serializable]
public class LvlImprove {
	public ImproveSkill skill;
	public int nivel;
	public string type;
	public string unlockedSkill = string.Empty;
	public string damage;
	public ImproveSkill link;
	public ImproveLink[] linkDependencia;
	public int[] lvlReq;
	public int preferedSlot = -1;
	public bool isAir;
	public string cost, costValue;
	public string[] costsPerLevel;
	public PlayerNames player = PlayerNames.None;

	public string video;
	public string[] desc;
	public ImproveSkill[] dependeDe;
	private bool[] dependenciasActivas;

	public LvlImprove() {
		Reset();
	}

	public void Activar() {
		PersistentData pData = PersistentData.FindPersistenData();
		if (pData != null) {
			pData.ActiveImprove(this);
		}
	}

	public void Reset() {
		// The None skill counts as already at level 1; every other skill starts at level 0.
		nivel = skill == ImproveSkill.None ? 1 : 0;
		if (dependeDe == null) {
			dependeDe = new ImproveSkill[]{};
		}
		dependenciasActivas = new bool[dependeDe.Length];
	}

	public bool IsActive() {
		return nivel > 0;
	}

	public bool IsActive(int lvl) {
		return nivel >= lvl;
	}

	public bool ActiveLink(int linkNum) {
		// Unknown or out-of-range links read as inactive.
		if (dependenciasActivas == null || dependenciasActivas.Length <= linkNum) { return false; }
		return dependenciasActivas[linkNum];
	}

	/// <summary>
	/// Activa el link de dependencia por número de link
	/// </summary>
	/// <param name="linkNum">The link number.</param>
	public void ActivateLink(int linkNum) {
		if (dependenciasActivas == null) {
			dependenciasActivas = new bool[dependeDe.Length];
		} 
		if (dependenciasActivas.Length < dependeDe.Length) {
			// Grows the flags when dependeDe gained entries after Reset.
			Array.Resize (ref dependenciasActivas, dependeDe.Length);
		}
		dependenciasActivas [linkNum] = true;
	}

	/// <summary>
	/// Activates the link of a skill
	/// </summary>
	/// <param name="skillLink">Skill link.</param>
	public void ActivateLink(ImproveSkill skillLink) {
		for (int i = 0; i < dependeDe.Length; i++) {
			if (dependeDe [i] == skillLink) {
				// Every matching entry is activated, not only the first.
				ActivateLink (i);
			}
		}
	}

	public bool IsMaxed() {
		return nivel >= MaxLevel ();
	}

	/// <summary>
	/// Maximun level the skills can go to
	/// </summary>
	/// <returns>The level.</returns>
	public int MaxLevel() {
		// At least 1, so a skill with no level requirements has one level.
		return Mathf.Max(lvlReq.Length, 1);
	}

	/// <summary>
	/// Level that the skills need to upgrade to the next level.
	/// </summary>
	/// <returns>The req.</returns>
	/// <param name="rank">Rank.</param>
	public int LevelReq(int rank) { return (lvlReq == null || rank >= lvlReq.Length) ? 0 : lvlReq[rank]; }

	public bool MeetsNextLvlReq() {
		if (IsMaxed())
			return false;
		if (lvlReq.Length > 0) {
			// lvlReq[nivel] is the requirement for the next level; IsMaxed keeps the index inside
			// the array.
			return (PersistentData.FindPersistenData ().GetPlayerLevel () >= lvlReq [nivel]);
		}
		return true;
	}

	public void SetState(int state) {
		nivel = state;
	}
}
