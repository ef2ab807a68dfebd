/*
 * Drives a non-lockable enemy tied to persistent player switches. If wandererSwitch is already
 * active when Start runs, the enemy removes itself with Kamikaze. Aparece makes it vulnerable and
 * lets it collide with other enemies only after its "visible" animation returns to idle. On death
 * it activates its switches, kills a linked wanderer if that one is still active, and disables its
 * talk and visibility areas. Its only actions are idling and a full fade-out.
 */
using UnityEngine;
using System.Collections;

public class WandererIA : IA
{
	public bool shakeCameraOnDead;
	public InteractArea talkBox;
	public AnimatorSetBool visibleController;
	public E_PSwitchs wandererSwitch=E_PSwitchs.PS_NULL;
	public E_PSwitchs aditionalSwitchs=E_PSwitchs.PS_NULL;
	public WandererIA killsOnDeath;
	
	private enum ActionTypes
	{
		Idle,
		FullFadeOut,
	}
	
	private enum ConditionTypes
	{
		Distancia0,
		Distancia1,
		Distancia2,
		Distancia3,
		EnemyClose,
		PocaVida,
		PlayerHardHurt,
		Grounded,
		EnemyInDist0,
		EnemyInDist1,
		EnemyInDist2,
		EnemyInDist3,
		FarFromStart,
	}
	
	public override bool DoAction (int iAction)
	{
		fSleepTime = 0;
		
		// Unlike the other locomotion checks, the run state also counts as free to act.
		if((animController.isInState("Base Layer.idle")||animController.isInState("Base Layer.walk")||animController.isInState("Base Layer.movlateral")||animController.isInState("Base Layer.movlateralmirror")||animController.isInState("Base Layer.run"))&&!bInAction)
		{	
			animController.SetMovementDirection(Movement.Towards);
			switch ((ActionTypes)iAction) 
			{
			case ActionTypes.Idle: 					
				StopMovement();
				return true;
			case ActionTypes.FullFadeOut: 					
				ActivateAnimCondition("fadeout");
				return true;
			}
		}
		return false;
	}
	public override bool CheckCondition (int iCondition)
	{		
		// No condition holds while an action is running.
		if(bInAction) return false;
		
		switch ((ConditionTypes)iCondition) 
		{
		case ConditionTypes.Distancia0: 
			return Distance2Player()<distances[0];
		case ConditionTypes.Distancia1: 
			return Distance2Player()<distances[1];
		case ConditionTypes.Distancia2:
			return Distance2Player()<distances[2];
		case ConditionTypes.Distancia3: 
			return Distance2Player()<distances[3];			
		case ConditionTypes.PocaVida: 
			return enemyAttributes.Clamped01Health<0.5f;
		case ConditionTypes.EnemyClose: 
			return lvlEnemies.CheckOtherClose(gameObject);			
		case ConditionTypes.PlayerHardHurt: 
			return lvlEnemies.playerHardHurt();
		case ConditionTypes.Grounded: 
			return charCtrl.isGrounded;			
		case ConditionTypes.EnemyInDist0:
			return EnemyInDistance(distances[0]);				
		case ConditionTypes.EnemyInDist1:
			return EnemyInDistance(distances[1]);				
		case ConditionTypes.EnemyInDist2:
			return EnemyInDistance(distances[2]);				
		case ConditionTypes.EnemyInDist3:
			return EnemyInDistance(distances[3]);
		case ConditionTypes.FarFromStart:
			// False when no rest zone is assigned; otherwise true beyond farFromStartDistance from
			// it.
			return enemyAttributes.GetRestZone()!=null&&Vector3.Distance(enemyAttributes.GetRestZone().transform.position,transform.position)>farFromStartDistance;
		}
		
		return false;
	}
	protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
	{
		// Maps a command string to a condition with the same name; unknown names give false.
		foreach(ConditionTypes condition in System.Enum.GetValues(typeof(ConditionTypes)))
		{
			if(condition.ToString()==sCommand)
				return CheckCondition((int)condition);
		}
		return false;
	}
	
	public override void StopMovement() 
	{		
	}
	
	public override void Start()
	{	
		if(Application.loadedLevelName=="Loading")
			return;
		
		base.Start();
		
		SpawnEffect();
		
		// Not lockable, and kept out of enemy collision until Aparece finishes.
		this.enemyAttributes.canBeLocked=false;	
		bInAction = false;
		
		CollideWithEnemies=false;		
		
		// A switch set by an earlier death makes this instance remove itself immediately.
		if(pData.Switchs.IsActive(wandererSwitch))
		{
			Kamikaze();
		}
	}
	
	public IEnumerator Aparece()
	{
		// Keeps requesting "visible" until the animator leaves idle, then waits for the return to
		// idle before enabling damage and collision.
		do{
			ActivateAnimCondition("visible");
			yield return 0;
		}while(animController.isInState("Base Layer.idle"));
		
		do{
			yield return 0;
		}while(!animController.isInState("Base Layer.idle"));
		
		yield return null;
		
		SetInvulnerable(false);
		CollideWithEnemies=true;
		StartIALoop();
	}
	
	protected override void StartDead()
	{
		base.StartDead();
		
		if(shakeCameraOnDead)
			ShakeCamera();
		trailoff();
		
		bInAction = true;
		CanControl = false;
		
		// Switches are set at the start of death, so a later Start of this wanderer sees them and
		// calls Kamikaze.
		pData.Switchs.Active(wandererSwitch);
		pData.Switchs.Active(aditionalSwitchs);		
		
		// Only a linked wanderer that is still active in the scene is killed.
		if(killsOnDeath!=null&&killsOnDeath.gameObject.activeSelf)
		{
			killsOnDeath.Kamikaze();
		}
		
		HideWanderer();
	}
	
	protected override void HardHurt()
	{
	}
	
	protected override void MinorHurt()
	{
	}
		
	protected override void LauncherHurt()
	{
		// Launches are the only hit reaction; hard and minor hurt do nothing.
		ForceAnimCondition("launcherhurt","launchstart");
	}
	
	public IEnumerator Action_HardHurt()
	{
		this.SetInvulnerable(true);
		CollideWithEnemies=false;
		ForceAnimCondition("hardhurt");
		
		do{
			yield return 0;
		}while(!animController.isInState("Base Layer.hardhurt"));
		
		if(enemyAttributes.IsDead)
		{
			yield return new WaitForSeconds(deathEffectWait);			
			UseDeathEffect();
			StartCoroutine(DropSoulsNDie());
		}
			
		do{
			yield return 0;
		}while(animController.isInState("Base Layer.hardhurt"));
				
		// Collision with enemies is restored only if the wanderer survived the hurt.
		if(!enemyAttributes.IsDead)
		{
			bInAction = false;			
			CollideWithEnemies=true;
		}
	}
	
	public override IEnumerator OnDeath()
	{
		yield return 0;
		
		CollideWithEnemies=false;
		tag="Untagged";
		
		foreach(GameObject trail in trailGob)
			trail.SendMessage("DestroyThis",SendMessageOptions.DontRequireReceiver);
		
		yield return new WaitForSeconds(afterEffectDeathIn);
		// Leaves the level's enemy list only after the post-death delay.
		lvlEnemies.RemoveEnemy(gameObject);
	}
	
	protected override void OnHit()
	{
		base.OnHit();
		tpPlace=TeleportPlace.None;
	}
	
	public void CharCtrlOff()
	{
		gameObject.GetComponent<CharacterController>().enabled=false;
	}
	
	public void CharCtrlOn()
	{
		gameObject.GetComponent<CharacterController>().enabled=true;
	}
	
	/// <summary>
	/// Disables both interaction colliders, blocks the talk cutscene and forces exits, so no area
	/// stays entered after death.
	/// </summary>
	private void HideWanderer()
	{
		if(talkBox!=null)
		{
			talkBox.GetComponent<Collider>().enabled=false;
			talkBox.canPlayCutscene=false;
			talkBox.ForceExit();
		}
		
		visibleController.GetComponent<Collider>().enabled=false;
		visibleController.ForceExit();
		
		if(charCtrl!=null)		
			charCtrl.enabled=false;
	}
}
