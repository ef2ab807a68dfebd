using UnityEngine;
using System.Collections;

/// <summary>
/// The player's CommandController: it sits on each playable character next to
/// PlayerAnimationController and PlayerAttributes, reads the commands, takes the hits
/// (ApplyDamage), and handles respawns, mesh hiding and the switch to the other character.
/// </summary>
public class PlayerBehaviour : CommandController
{
	public GameObject pagesEffect;
	public GameObject transformationSmoke;

	private Renderer[] hiddenMeshes = new Renderer[0];

	protected PlayerAttributes playerAttr
	{
		get { return GetComponent<PlayerAttributes>(); }
	}

	protected PlayerAnimationController animController
	{
		get { return GetComponent<PlayerAnimationController>(); }
	}

	#region CommandController
	public override void SetInvulnerable(bool b)
	{
		playerAttr.bIsInvulnerable = b;
	}

	/// <summary>
	/// A fall in progress (temporalInvulnerability) also protects the player.
	/// </summary>
	public override bool IsInvulnerable()
	{
		return playerAttr.bIsInvulnerable || playerAttr.temporalInvulnerability;
	}

	public override bool IsDead()
	{
		return playerAttr.IsDead;
	}

	/// <summary>
	/// Runs on every hit taken while dead; DeathSlow shows the death menu only once, after the
	/// death menu's default one-second wait.
	/// </summary>
	protected override void StartDead()
	{
		CanControl = false;
		lvlEnemies.DeathSlow(1f);
	}

	protected override void HardHurt()
	{
		ForceAnimCondition("hardhurt");
	}

	protected override void MinorHurt()
	{
		ForceAnimCondition("minorhurt");
	}

	protected override void LauncherHurt()
	{
		ForceAnimCondition("launcherhurt");
	}

	protected override void ApplyDamage2(DamageInfo dmInfo)
	{
		playerAttr.ApplyDamage2(dmInfo);
	}

	protected override void ActivateAnimCondition(string condition)
	{
		animController.ActivateAnimCondition(condition);
	}

	protected override AnimationController GetAnimController()
	{
		return animController;
	}

	protected override bool InvulnerableToProjectiles()
	{
		return false;
	}

	protected override void OnHitEffects(DamageInfo dmInfo)
	{
		Rim(10.0f);
	}
	#endregion

	#region Respawn
	/// <summary>
	/// pData.entryPoint holds the name of the CheckPoint object to appear at. With no such
	/// checkpoint the player stays where it was spawned.
	/// </summary>
	public void RestartAtCheckPoint()
	{
		string entryPoint = PersistentData.FindPersistenData().entryPoint;
		foreach (CheckPoint cp in LevelEnemies.GetLevelEnemies().GetCheckpoints())
		{
			if (cp.gameObject.name == entryPoint)
			{
				RestartAtPoint(cp.spawnPoint.transform);
				return;
			}
		}
	}

	/// <summary>
	/// Places the player on the point and shows it again, so a respawn after PagesExplosion is
	/// visible.
	/// </summary>
	public void RestartAtPoint(Transform point)
	{
		transform.position = point.position;
		transform.rotation = point.rotation;
		RestoreMesh();
		ResetTrails();
	}

	/// <summary>
	/// The player bursts into pages: control and pause are taken away and the mesh hidden. With
	/// fade the screen goes black over time seconds; without it time seconds are just waited.
	/// </summary>
	public IEnumerator PagesExplosion(bool withFade, float time)
	{
		CanControl = false;
		lvlEnemies.DisablePause();
		HideMesh();
		if (pagesEffect != null)
			animController.SpawnEffect(pagesEffect, transform.position, transform.rotation, null, false);

		if (withFade)
			yield return StartCoroutine(lvlEnemies.Fade(time, 0f, Color.black));
		else
			yield return new WaitForSeconds(time);
	}

	/// <summary>
	/// Only renderers that were on are recorded, so RestoreMesh leaves hidden parts hidden.
	/// </summary>
	public void HideMesh()
	{
		foreach (Renderer rend in GetComponentsInChildren<Renderer>())
		{
			if (rend.enabled)
			{
				rend.enabled = false;
				System.Array.Resize(ref hiddenMeshes, hiddenMeshes.Length + 1);
				hiddenMeshes[hiddenMeshes.Length - 1] = rend;
			}
		}
	}

	public void RestoreMesh()
	{
		foreach (Renderer rend in hiddenMeshes)
		{
			rend.enabled = true;
		}
		hiddenMeshes = new Renderer[0];
	}

	/// <summary>
	/// Restarting the weapon trails drops the streak left from the old position.
	/// </summary>
	public void ResetTrails()
	{
		foreach (Xft.XWeaponTrail trail in GetComponentsInChildren<Xft.XWeaponTrail>())
		{
			trail.enabled = false;
			trail.enabled = true;
		}
	}
	#endregion

	#region Dodge and hurt recovery
	/// <summary>
	/// Sent by the dodge animation, which also reaches PlayerAnimationController.StartDodge; the
	/// player counts as dodging until FinishDodge.
	/// </summary>
	public void StartDodge()
	{
		playerAttr.IsDodging = true;
	}

	public void FinishDodge()
	{
		playerAttr.IsDodging = false;
	}

	/// <summary>
	/// Undoes the distance changes (FarCamera, SummonCamera) made while hurt.
	/// </summary>
	public void RestoreCamera()
	{
		NormalDistanceCamera();
	}

	public void RemoveFall()
	{
		animController.RemoveAnimCondition("fall");
	}
	#endregion

	#region Transformation
	/// <summary>
	/// Switches to the other character. It is turned on at this pose first, so the jump state is
	/// copied between two live animators; LevelEnemies.UseCharacter then makes it the tagged
	/// player and pData's character, turns this one off and parents it under the new one.
	/// PreEnableChars is not used before it: it already makes the new character PlayerGObj, and
	/// UseCharacter would then parent that character to itself. Ki and Zeon are shared pools: the
	/// new character takes them over and pays the cost, which otherRequeriments checked on it.
	/// </summary>
	public void Transformation(string forcedAnim, float kiCost, float zeonCost)
	{
		bool toBearer = !playerAttr.isTheBearer;
		GameObject other = toBearer ? lvlEnemies.GetBearer() : lvlEnemies.GetErgo();
		PlayerBehaviour otherBehaviour = other.GetComponent<PlayerBehaviour>();
		PlayerAttributes otherAttr = other.GetComponent<PlayerAttributes>();
		PlayerAnimationController otherCtrl = other.GetComponent<PlayerAnimationController>();

		other.transform.position = transform.position;
		other.transform.rotation = transform.rotation;
		other.SetActive(true);
		otherCtrl.copyJumpState(animController, forcedAnim);
		otherBehaviour.CanControl = CanControl;
		otherAttr.bIsInvulnerable = playerAttr.bIsInvulnerable;
		otherAttr.CopyKi(playerAttr);
		otherAttr.CopyZeon(playerAttr);

		lvlEnemies.UseCharacter(toBearer);

		otherAttr.ConsumeKi(kiCost);
		otherAttr.ConsumeZeon(zeonCost);
		otherAttr.SetFace();
		otherAttr.UpdateBarValue();
		otherCtrl.TransformationForceState(forcedAnim);
		otherCtrl.CheckCharged(forcedAnim);
		otherBehaviour.TransformationSmoke(true);
		mouseCam.SetCharacter(other.transform);
	}

	/// <summary>
	/// Off then on restarts the smoke; false just hides it, as after a respawn.
	/// </summary>
	public void TransformationSmoke(bool show)
	{
		if (transformationSmoke != null)
		{
			transformationSmoke.SetActive(false);
			transformationSmoke.SetActive(show);
		}
	}
	#endregion

	/// <summary>
	/// Sent by an AttackInfo with teleportOnHit when it hits an enemy: the player appears next to
	/// it.
	/// </summary>
	private void PrepareTeleport(GameObject enemy)
	{
		animController.TeleportTo(enemy.transform);
	}
}
