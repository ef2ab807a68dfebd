using UnityEngine;
using System.Collections;

//Clase de nivel (boss), hereda de la clase IA
public class MehirimIA : IA
{
	//Oleada de enemigos (desactivados en principio) que atacan al jugador en diversos momentos del enfrentamiento
	public EnemiesWave[]		oleadas			= null;	
	
	//Colliders a activar cuando se está en estado de agacharse
	public GameObject[]			collidersAgachado	= null;	
	
	//Collider a desactivar cuando se está en estado de agacharse
	public GameObject			repellerPecho	= null;
	
	//Particulas a la derecha para simular arrastre y otros ataques con colision
	public ParticleSystem[]		sparksDerecha		= null;
		
	//Particulas a la izquierda para simular arrastre y otros ataques con colision
	public ParticleSystem[]		sparksIzquierda		= null;
	
	//Particulas en los codos del Mehirim
	public ParticleSystem		sparkRScythe		= null;
	public ParticleSystem		sparkLScythe		= null;
	
	//Sonido de arrastre
	public AudioClip			sonidoArrastre		= null;
	
	//Cosecuencia de muerte
	public InteractArea			deathSequence		= null;
	
	//Número de la oleada en la que vamos
	private int					numOleada			= 0;	
	
	//En estado de mareo
	private bool				inDizzy				= false;
	
	//En estado de ejecución
	private bool				inTakedown			= false;
	
	//En estado de guadaña
	private bool				inScythe			= false;
	
	//Si está mareado o en ejecución
	private bool				derribado			= false;
	
	//Cuenta a tras de los rayos del Combobeam en modo avanzado
	private int					totalRays			= 0;
	
	//Duración del ataque de la guadaña
	public float				scytheLoopDuration	= 3.0f;
	
	//Velocidad del ataque de la guadaña
	public float				scytheSpeed			= 5.0f;
	
	//Tiempo de espera para iniciar la rotación de la guadaña
	public float				scytheWaitBeforeRotation = 0.5f;
	
	//Cada cuanto por porcentaje de vida se activa el estado de mareo
	public int					dizzyEveryXHP		= 100;
	
	//Cada cuanto por porcentaje de vida se activa el estado de ejecución
	public int					takedownEveryXHP	= 140;
	
	//Duración del estado de ejecución, el tiempo en el suelo
	public float				takedownDuration	= 10.0f;
	
	//Volumen del sonido de arrastre
	public float				arrastreVolume		= 0.2f;
	
	//Vida en el momento de entrar el ultimo mareo
	private float				lastDizzyAt			= 10000.0f;
	
	//Vida en el momento de entrar el ultima ejecución
	private float				lastTakedownAt		= 10000.0f;
	
	//Posibles ataques del enemigo y posiciones en la IA
	private enum ActionTypes
	{
	    Idle,
		Scythe,
		ScytheFollows,	
		Smash,
		Combo,
		Arrastre,
		SmashLeft,
		BeamLeft,
		BeamRight,
		Quadrabeam
	}
	
	//Posibles condiciones y posiciones en la IA
	private enum ConditionTypes
	{
		Distancia0,
		Distancia1,
		Distancia2,
		Distancia3,
		Vida25Percent,
		Vida50Percent,
		PlayerHardHurt,
		DizzyAvailable,
		TakedownAvailable,
		Vida75Percent
	}
	
	//Ejecuta un ataque o movimiento
	public override bool DoAction( int iAction ) 
	{	
		fSleepTime = 0;
		
		// Actions only start from a locomotion state and while no other action runs. Returning
		// false lets the caller pick again later instead of queueing the action.
		if(!(animController.isInState("Base Layer.idle") || animController.isInState("Base Layer.walk") 
			|| animController.isInState("Base Layer.movlateral") || animController.isInState("Base Layer.movlateralmirror") || animController.isInState("Base Layer.run") ) || bInAction )
			return false;
			
		animController.SetMovementDirection( Movement.Towards );
		
	    switch((ActionTypes) iAction)
	    {
	        case ActionTypes.Idle :
	            StopMovement();
				fDirection = 0;
	            return true;
	        case ActionTypes.Scythe:
				ActivateAnimCondition("scythe");
				StartCoroutine(UseScythe());
				return true;		
			case ActionTypes.ScytheFollows:
				ActivateAnimCondition("scythe");
				StartCoroutine(UseScytheFollow());
				return true;		
	        case ActionTypes.Smash:
	            ActivateAnimCondition("smash");
	            return true;
	        case ActionTypes.Combo:
				ActivateAnimCondition("smash");
				ActivateAnimCondition("combo");
	            return true;
	        case ActionTypes.Arrastre:
				ActivateAnimCondition("smash");
				ActivateAnimCondition("arrastre");
	            return true;
	        case ActionTypes.SmashLeft:
				ActivateAnimCondition("smashleft");
	            return true;
	        case ActionTypes.BeamLeft:
	            ActivateAnimCondition("leftbeam");
	            return true;
	        case ActionTypes.BeamRight:
	            ActivateAnimCondition("rightbeam");
	            return true;
	        case ActionTypes.Quadrabeam:
	            // Three extra beams follow the first one. CheckRay, called by the animation, uses
	            // up one of them each time it fires "combobeam" again.
	            totalRays = 3;
	            ActivateAnimCondition("combobeam");
	            return true;
	        default :
	        	return false;
	    }
	}
	
	//Comprueba una determinada condición, para ver si se puede ejecutar una determinada acción en ese momento
	//Devuelve true o false si se cumple o no la condición
	public override bool CheckCondition( int iCondition ) 
	{
		if(bInAction) 
			return false;
			
	   switch((ConditionTypes) iCondition)
	    {
	        case ConditionTypes.Distancia0:
	            return (Distance2Player() < distances[0]);
	        case ConditionTypes.Distancia1:
	            return (Distance2Player() < distances[1]);
	        case ConditionTypes.Distancia2:
	            return (Distance2Player() < distances[2]);
	        case ConditionTypes.Distancia3:
	            return (Distance2Player() < distances[3]);
	        case ConditionTypes.Vida25Percent:
	        	return (enemyAttributes.Clamped01Health < 0.25f);
	        case ConditionTypes.Vida50Percent:
	        	return (enemyAttributes.Clamped01Health < 0.5f);
			case ConditionTypes.Vida75Percent:
				return (enemyAttributes.Clamped01Health < 0.75f);
	        case ConditionTypes.PlayerHardHurt:
	            return lvlEnemies.playerHardHurt();
			case ConditionTypes.DizzyAvailable:
				// Dizzy becomes available once health has fallen dizzyEveryXHP percent of full
				// health below lastDizzyAt. Example: full health 1000, dizzyEveryXHP 100,
				// lastDizzyAt 1000 gives a threshold of 0, so the check passes only when health
				// reaches 0 or less.
				return enemyAttributes.Health <= lastDizzyAt - (dizzyEveryXHP/100.0f*enemyAttributes.FullHealth);
			case ConditionTypes.TakedownAvailable:
				// Same rule with takedownEveryXHP. At 140 the threshold falls below zero (1000 -
				// 1400 = -400), so with both trackers starting at full health the check needs
				// health at or under -400.
				return enemyAttributes.Health <= lastTakedownAt - (takedownEveryXHP/100.0f*enemyAttributes.FullHealth);
			default :
	        	return false;
	    }
	}
	
	//Hook a la hora de aplicar daño
	protected override void ApplyDamage2(DamageInfo stDamageInfo)
	{
		base.ApplyDamage2(stDamageInfo);
		StartCoroutine(CheckDeath());
	}
	
	//Comprueba si corresponde hacer la muerte normal o el consumo por parte de beatriz
	private IEnumerator CheckDeath()
	{
		if(enemyAttributes.IsDead)
		{
			yield return new WaitForSeconds(deathEffectWait);
			UseDeathEffect();
			StartCoroutine(DropSoulsNDie());
		}
	}
	
	//Cinemática del mareo
	private void DizzyUsed()
	{
		// The health recorded here is the base for the next DizzyAvailable threshold.
		lastDizzyAt = enemyAttributes.Health;
		SetUntargetable();
		// The scythe collider is turned off here in case the dizzy interrupts a scythe swing that
		// left it on.
		ScytheEnds();
		StartCoroutine(DizzyWait());
	}
	
	//Espera durante el mareo
	private IEnumerator DizzyWait()
	{
		derribado = true;
		// The wave is re-armed every time, so the same EnemiesWave can run again after numOleada
		// wraps back to zero. This assumes oleadas is not empty.
		oleadas[numOleada].bStarted = false;
		oleadas[numOleada].triggerAllowed = true; // disable others
		oleadas[numOleada].InitEnemiesWave();
		do
		{
			yield return 0;
		}
		while (!oleadas[numOleada].CheckFinished());
		
		oleadas[numOleada].triggerAllowed = false; // enable others
		numOleada++;
		// Waves are used in a cycle: after the last one the next dizzy starts again at the first.
		if(numOleada >= oleadas.Length)
			numOleada = 0;
		inDizzy = false;
		SetTargetable();
		ActivateAnimCondition("spawn");
		derribado = false;
	}
	
	//Cinemática de la ejecución
	private void TakedownUsed()
	{
		// When the boss is dead the takedown animation came from StartDead, so no getup is
		// scheduled.
		if(!IsDead())
			StartCoroutine(TakedownWait());
	}
	
	//Espera durante la ejecución
	private IEnumerator TakedownWait()
	{
		yield return new WaitForSeconds(takedownDuration);
		ActivateAnimCondition("getup");
	}
	
	// Una vez terminada la ejecución
	private void TakedownFinished()
	{
		inTakedown = false;
		// The health recorded here, and not the health at the moment the takedown began, is the
		// base for the next takedown threshold.
		lastTakedownAt = enemyAttributes.Health;
	}
		
	//Método que comunica las condiciones de esta IA con beatriz
	protected override bool _IsCommand( string sCommand, bool useOnPressAndRelease ) 
	{		
        // The command string must match a ConditionTypes name exactly, including case. An unknown
        // name returns false.
        foreach (ConditionTypes type in System.Enum.GetValues(typeof(ConditionTypes)))
		{
			if( type.ToString() == sCommand )
				return CheckCondition( (int) type );
		}
		return false;
	}
	
	//El enemigo no se mueve
	public override void StopMovement()
	{	
	}
	
	//Cuando se inicia la escena
	public override void Start ()
	{
		// The loading scene holds this object without a real level, so none of the setup below
		// runs there.
		if(Application.loadedLevelName == "Loading")	// No real scene
			return;
			
		base.Start();
		// Both trackers start at the current health, so the first dizzy or takedown is measured
		// from the health the boss has at start.
		lastDizzyAt = enemyAttributes.Health;
		lastTakedownAt = enemyAttributes.Health;
		bInAction = false;	
		
		// The boss stays invulnerable during its entrance. Aparece lifts this once the idle state
		// is reached.
		SetInvulnerable(true);
		SetBreakable(false); // para que pueda moverse
		CollideWithEnemies = false;
		
		foreach(GameObject go in collidersAgachado)
			go.SetActive(false);
		
		SparksDerechaOff();
		SparksIzquierdaOff();
		SparkRScytheOff();
		SparkLScytheOff();	
		LevelEnemies.GetLevelEnemies().AddEnemy(gameObject, null);
		MusicHandler.GetMusicHandler().SetBattleTheme();
		// It is started by name, so it can be stopped with StopCoroutine("Aparece").
		StartCoroutine("Aparece");
	}
	
	//Aparición del Mehirim
	public IEnumerator Aparece()
	{
		do
		{
			yield return 0;
		}
		while(!animController.isInState("Base Layer.idle"));
		// One extra frame passes after idle is reached before the boss becomes vulnerable and the
		// AI loop starts.
		yield return null;
		SetInvulnerable(false);
		StartIALoop();
	}
	
	//Estado de muerte, animación del takedown y entrar en IALoop
	protected override void StartDead()
	{
		base.StartDead();
		ActivateAnimCondition("takedown");
		inTakedown = true;
		trailoff();
		bInAction = true;
		CanControl = false;
	}
	
	//Sobreescritura del método hurt() de la clase Enemy
	//Sólo serán hurts, los que lleguen por algún tipo de trigger
	//En estos hurt no se puede morir
	protected override void HardHurt()
	{	
	}

	protected override void MinorHurt()
	{
	}

	protected override void LauncherHurt()
	{
	}
	
	//Loop de la guadaña por defecto
	public IEnumerator ScytheLoop()
	{
		yield return new WaitForSeconds(scytheLoopDuration);
	}
	
	//Estado de muerte, la cámara se va haceniendo zoom
	public override IEnumerator OnDeath()
	{
		yield return 0;
		
		// Any wave still running is reset, so its enemies do not outlive the boss.
		foreach(EnemiesWave oleada in oleadas)
		{
			if (oleada != null && oleada.bStarted) 
			{
				oleada.ResetWave();
			}
		}
		
		CollideWithEnemies = false;
		tag = "Untagged";
		foreach(GameObject trail in trailGob) //desactivar el trail del bosh al morir
		{
			trail.SendMessage("DestroyThis",SendMessageOptions.DontRequireReceiver);
		}
		yield return new WaitForSeconds(afterEffectDeathIn);
		
		// The win is recorded only after the afterEffectDeathIn wait. If the object is destroyed
		// during that wait, the switch is never set.
		pData.Switchs.Active(E_PSwitchs.MEHIRIM_DEFEATED);
		MusicHandler.GetMusicHandler().SetMainTheme();
		deathSequence.ActivateCutscene();
	}
	
	//Quita al Mehirim de la lista de enemigos del nivel
	public void RemoveThisEnemy()
	{
		lvlEnemies.RemoveEnemy(gameObject);
	}
	
	//Estado de la guadaña, el ataque de la guadaña durante el tiempo permitido
	private IEnumerator UseScythe()
	{
		inScythe = true;
		Quaternion rotateToTarget = Quaternion.identity;

		rotateToTarget.eulerAngles = new Vector3(0f,-90f,0f);		

		float endsAt = Time.time + scytheLoopDuration;

		Vector3 relativePos = transform.position - target.transform.position;
		relativePos.y = 0;
		relativePos.Normalize();
		
		// The rotation direction is fixed once, here, from the player's position at the start of
		// the attack. Later movement by the player does not change it.
		Quaternion rotationToPlayer = Quaternion.LookRotation(relativePos,Vector3.up);
		Vector3 normalizedEuler = rotationToPlayer.eulerAngles.normalized;

		// Rotate left or right, check which direction is less rotation
		if ( Vector3.Distance(relativePos, transform.right ) < Vector3.Distance(relativePos, -transform.right ) ) 				
			normalizedEuler *= -1;
			
		// Wait for a while		
		yield return new WaitForSeconds(scytheWaitBeforeRotation);
		
		animController.SetDirection(Vector3.zero, Movement.None);

		// The loop also ends early when a dizzy or takedown starts, or when StopScythe clears
		// inScythe from the animation.
		while(Time.time < endsAt && !inDizzy && !inTakedown && inScythe)
		{	
			transform.Rotate(new Vector3(0,normalizedEuler.y,0)*scytheSpeed*Time.deltaTime);
			yield return 0;
		}
		
		ActivateAnimCondition("scytheends");
		inScythe = false;
	}
	
	//Estado de la guadaña, el ataque de la guadaña durante el tiempo permitido
	private IEnumerator UseScytheFollow()
	{
		inScythe = true;
		Quaternion rotateToTarget = Quaternion.identity;

		rotateToTarget.eulerAngles = new Vector3(0,266.4f,0);		

		float endsAt = Time.time + scytheLoopDuration;
			
		// Wait for a while		
		yield return new WaitForSeconds(scytheWaitBeforeRotation);
		
		animController.SetDirection(Vector3.zero, Movement.None);

		// Unlike UseScythe, this loop recomputes the direction to the player on every frame.
		while(Time.time < endsAt && !inDizzy && !inTakedown && inScythe)
		{	
			//-------------------------
			Vector3 relativePos = transform.position - target.transform.position;
			relativePos.y = 0;
			relativePos.Normalize();
			
			Quaternion rotationToPlayer = Quaternion.LookRotation(relativePos,Vector3.up);
			Vector3 normalizedEuler = rotationToPlayer.eulerAngles.normalized;

			// Rotate left or right, check which direction is less rotation
			if ( Vector3.Distance(relativePos, transform.right ) < Vector3.Distance(relativePos, -transform.right ) ) 				
				normalizedEuler *= -1;
			
			
			Vector3 negativeRelative = relativePos*-1;
			if (negativeRelative != transform.forward)
			{
				
				Quaternion test = new Quaternion();
				
				test.eulerAngles = negativeRelative;
				
				float tdt = Time.deltaTime;
				Vector3 toRotate = new Vector3(0,normalizedEuler.y,0)*scytheSpeed*tdt;

				// If this frame's step would go past the player's direction, the boss snaps to
				// face the player so it does not overshoot and swing back and forth.
				if (Mathf.Abs(toRotate.y)>Mathf.Abs(transform.rotation.eulerAngles.y - Quaternion.LookRotation(negativeRelative,Vector3.up).eulerAngles.y))
				{
					// The target is raised to the boss's own height, so the boss only turns around
					// Y.
					transform.LookAt(new Vector3(target.transform.position.x, transform.position.y, target.transform.position.z));
				}
				else
				transform.Rotate(toRotate);
			}
			
			//-------------------------
			
			yield return 0;
		}
		
		ActivateAnimCondition("scytheends");
		inScythe = false;
	}
		
	//"Eventos" de la animación, esta serie de métodos los activa la animación
	//Los colliders para cuando se agacha, el "repeller" del pecho, las partículas de chispas etc.
	
	private void StopScythe()
	{
		inScythe = false;
	}
	
	private void Agacharse()
	{
		foreach(GameObject go in collidersAgachado)
			go.SetActive(true);
		repellerPecho.SetActive(false);
		derribado = true;
	}
	
	private void Levantarse()
	{
		foreach(GameObject go in collidersAgachado)
			go.SetActive(false);
		repellerPecho.SetActive(true);
		derribado = false;
	}
	
	private void ScytheStarts()
	{
		// Index 0 of collidersAgachado is the one the scythe uses, so the array needs at least one
		// element.
		collidersAgachado[0].SetActive(true);
	}
	
	private void ScytheEnds()
	{
		collidersAgachado[0].SetActive(false);
	}
	
	private void SparksIzquierdaOn()
	{
		SparksIzquierda(true);
	}
	
	private void SparksIzquierdaOff()
	{
		SparksIzquierda(false);
	}
		
	private void SparksIzquierda(bool newState)
	{
		foreach(ParticleSystem spark in sparksIzquierda)
			spark.enableEmission = newState;
	}
	
	private void SparksDerechaOn()
	{
		SparksDerecha(true);
	}
	
	private void SparksDerechaOff()
	{
		SparksDerecha(false);
	}
	
	private void SparksDerecha(bool newState)
	{
		foreach(ParticleSystem spark in sparksDerecha)
			spark.enableEmission = newState;
	}
	
	private void SparkRScytheOff()
	{
		SparkRScythe(false);
	}
	
	private void SparkRScytheOn()
	{
		SparkRScythe(true);
	}
	
	private void SparkRScythe(bool newState)
	{
		sparkRScythe.enableEmission = newState;
	}
	
	private void SparkLScytheOff()
	{
		SparkLScythe(false);
	}
	
	private void SparkLScytheOn()
	{
		SparkLScythe(true);
	}
	
	private void SparkLScythe(bool newState)
	{
		sparkLScythe.enableEmission = newState;
	}
	
	//Hook para reencararse
	protected override void Reencararse(DamageInfo dmgInfo)
	{
		UpdateDirections();
		SetDirection();
	}
	
	//Hook para ver cuando mostrar la partícula de parry
	protected override bool ShowParryParticle()
	{
		// The parry particle is not shown while the boss is down, whether from a dizzy, crouching
		// or a takedown.
		return !derribado && !inTakedown;
	}
	
	//En vez de entrar en estado de "hurt" para el mareo o el ketchup, a continuación se comprueban
	//las condiciones y se ejecutan las cinemáticas
	protected override void OnHitEffects(DamageInfo dmInfo)
	{
		if(dmInfo.fromWeakPoint != null)
		{	
			// Only weak-point hits flash the rim and can cause a dizzy or takedown. Other hits
			// never change these states here.
			Rim(10.0f, dmInfo.fromWeakPoint.rimMaterialOnHit);
			if(!inDizzy && !inTakedown)
			{
				// Takedown is tested before dizzy, so when both thresholds are met on one
				// weak-point hit only the takedown runs. A dizzy or takedown already in progress
				// blocks both.
				if(CheckCondition((int) ConditionTypes.TakedownAvailable)) 
				{
					inTakedown = true;
					ActivateAnimCondition("takedown");
				}
				else if(CheckCondition((int) ConditionTypes.DizzyAvailable))
				{
					inDizzy = true;
					ActivateAnimCondition("dizzy");
				}
			}
		}
	}
	
	//Método del combobeam en nivel avanzado
	private void CheckRay()
	{
		if(totalRays > 0)
		{
			totalRays--;
			ActivateAnimCondition("combobeam");
		}
	}
	
	//Método que comprueba si se puede iniciar el sonido del arrastre, si no certa condición tiene prioridad
	private void PlaySoundArrastre()
	{
		// When an "arrastre" or "combo" condition is active, it takes priority and this drag sound
		// is skipped.
		if(!animController.IsAnimCondition("arrastre") && !animController.IsAnimCondition("combo"))
			animController.PlaySound(sonidoArrastre,GameConfig.Instance.SfxVolume*GameConfig.Instance.SfxMusicVolumes*arrastreVolume, 0.6f);
	}

	public override void EnvironmentDeath()
	{
	}

}
