using UnityEngine;

/// <summary>
/// Enemy side of the shared animation controller: picks a facing each frame, keeps flying enemies
/// at a chosen height, and treats skill costs and requirements as always met.
/// </summary>
public class EnemyAnimationController : AnimationController {

	public string[] movementConditions;
	public bool isAggresive = true;
	public bool flyEnemy = false, chargeAlwaysFollows = false, playerLikeGravity = false;
	public LayerMask playerLikeGravityLayer;
	public bool manuallyInstance = false;
	public int SpecialLookType {
		get { return specialLookType; }
		set { specialLookType = value; }
	}
	public Transform[] specialLookPlaces;
	public Transform specialLookPlaceFocused;
	private float lastDistance2LookPlace;
	private Vector3 origLookPlace;
	/// <summary>
	/// Only 1 and 2 pick special places in GetSpecialLookPlace; any other value makes
	/// Movement.Special look at the target.
	/// </summary>
	private int specialLookType = 1;//Tipo de busqueda para mirar a un lugar específico: 0 no sabe, 1 4 sitios random, 2 1 sitio específico
	private int lastSpecialLookPlace = -1;
	public float extraFly = 6f;
	private float initialY;
	private FlyPosition flyType = FlyPosition.Altura_Inicial;
	private Movement movDirection = Movement.Towards;
	private Vector3 lookHere;
	private Transform forcedLook;
	private bool forceRotation = false;
	public float ChargeSpeed = 1f;
	private float chargeHeight;//Altura hasta se traslada embestiendo al jugador si es que tiene altura

	private EnemyAttributes enemyAttr;

	protected float firstJumpHeight;

	private UnityEngine.NavMeshPath path;

	#region fly_setup
	public void SetFly(FlyPosition newFlyType) { flyType = newFlyType; }
	public FlyPosition GetFly() { return flyType; }
	protected override bool IsFlying() { return flyEnemy; }
	#endregion

	/// <summary>
	/// Priority is forced look, then the assigned target, then the closest target.
	/// </summary>
	public override Transform currentTarget { get { return forcedLook != null ? forcedLook : (target != null ? target : closestTarget); } }

	public void SetMovementDirection(Movement newMov) { movDirection = newMov; }
	public void SetDirection(Vector3 lookPos, Movement movDir) { 
		lookHere = lookPos;
		if (!rotateAlsoY)
			lookHere.y = 0f;
		SetMovementDirection(movDir);
	}
	public Vector3 GetDirection() { return lookHere; }

	/// <summary>
	/// Altura hacia la que se moverá el enemigo si tenía FlyPosition.Altura_Carga
	/// </summary>
	public float ChargeHeight {
		set { chargeHeight = value; }
		get { return chargeHeight; }
	}

	void Awake() {
		base.Awake();
		enemyAttr = GetComponent<EnemyAttributes>();
		// Non-aggressive enemies start with no target, so no initial facing is computed for them.
		target = (lvlEnemies.PlayerGObj != null && isAggresive) ? lvlEnemies.PlayerGObj.transform : null;
		if (target != null)
			lookHere = Direction2Target();
		// Makes the first Update snap to the facing instead of lerping toward it.
		forceRotation = true;
		SetInitialY();

		path = new UnityEngine.NavMeshPath();
	}

	public void SetInitialY() { initialY = GetRefTransform().position.y; }
	public void CopyInitialY(EnemyAnimationController refY) { initialY = refY.initialY; }
	public float GetInitialY() { return initialY; }

	void OnEnable() {
		SetInitialY();
	}

	Vector3 GetPathLook() {
		//Llega hasta el jugador
		if ((!autoRotates || movDirection != Movement.Towards)) {
			// Casting the movement to int turns the target direction into a signed multiplier;
			// with Towards and Against as FaceTarget uses them, this faces toward or away.
			return Direction2Target() * (int)movDirection;
		}

		// Reuses one NavMeshPath to avoid allocating each frame; corners[0] is the start, so
		// corners[1] is the next waypoint to face.
		UnityEngine.NavMesh.CalculatePath(transform.position, currentTarget.position, UnityEngine.NavMesh.AllAreas, path);
		if (path.status == UnityEngine.NavMeshPathStatus.PathComplete && path.corners.Length > 1) {
			return Direction2(path.corners[1]);
		}
		// Falls back to a straight line when the path is partial, invalid or only one corner long.
		return Direction2Target();
	}

	// Update is called once per frame
	void Update () {
		if (isAggresive) {
			// Aggressive enemies re-read the player every frame, so a player swap is picked up
			// without re-targeting.
			target = lvlEnemies.PlayerGObj != null ? lvlEnemies.PlayerGObj.transform : null;
		}
		base.Update();
		if (target != null && currAnimInfo != null && allowsRotation) {//Determina la nueva rotación
			lookHere = GetPathLook();
		}
		
		if (forcedLook != null) {//Activa una rotación forzada
			// The look point takes this enemy's own height so the turn stays on the horizontal
			// plane.
			GetRefTransform().rotation = ForcedRotation(new Vector3(forcedLook.transform.position.x, transform.position.y, forcedLook.transform.position.z) - transform.position);
		} else if (lookHere != Vector3.zero) {//Activa la rotación normal
			GetRefTransform().rotation = ForcedRotation(lookHere);
		}

		//Desactiva la rotación forzada despues de haberlo usado
		forceRotation = false;
	}

	private Quaternion ForcedRotation(Vector3 dir) {
		Quaternion newRot = Quaternion.LookRotation(dir);
		// Keeps only yaw so the enemy never pitches or rolls toward a higher or lower spot.
		newRot.eulerAngles = new Vector3(0f, newRot.eulerAngles.y, 0f);
		return forceRotation ? newRot : Quaternion.Lerp(GetRefTransform().rotation, newRot, Time.deltaTime * rotationSpeed * animRotationMult);
	}

	/// <summary>
	/// Rota al enemigo hacia un objetivo.
	/// </summary>
	/// <param name="lookTarget">Objetivo hacia el cual mirará el enemigo.</param>
	public void ForceLookRotation(Transform lookTarget) { forcedLook = lookTarget; }
	public void LookAtPos(GameObject lookGob) { SetDirection (Direction2 (lookGob), Movement.Towards); }
	/// <summary>
	/// Rota la proxima vez que se actualice al movimiento del enemigo
	/// </summary>
	public void ForceRotOnce() { forceRotation = true; }

	protected override void ApplyGravity() {
		if (playerLikeGravity) {
			PlayerLikeGravity();
		} else {
			if (!flyEnemy) {
				base.ApplyGravity();
				animator.SetBool("grounded", IsGrounded);
			} else if (charController) {
				bool isCharging = false;
				bool applyGravity = !blockGravity;
				verticalSpeed = minVerticalSpeed;
				// Default height is the height recorded in SetInitialY.
				float newHeight = initialY;//Altura donde debe quedar el enemigo flotando
				if (flyType == FlyPosition.Altura_InicialPlus) { newHeight = initialY + extraFly; }
				else if (flyType == FlyPosition.Altura_Jugador) { newHeight = target.position.y; }
				else if (flyType == FlyPosition.Altura_JugadorPlus) { newHeight = target.position.y + extraFly; }
				else if (flyType == FlyPosition.Altura_Carga) { newHeight = ChargeHeight; isCharging = true; }
				else if (flyType == FlyPosition.Altura_InicialBaja) { newHeight = initialY - extraFly; }

				// Vertical speed is the full height gap, so Move with deltaTime closes it at a
				// rate of gap per second, e.g. a 3-unit gap gives 3 units per second.
				float newVertSpeed = applyGravity ? (transform.position.y != newHeight ? newHeight - transform.position.y : Mathf.Max(-maxFallSpeed, verticalSpeed)) : 0;
				Vector3 newMovement = new Vector3(0, newVertSpeed, 0);
				if (!isCharging) {
					newMovement += pushMov;
					pushMov = Vector3.zero;
				} else {//Es lo que hace que se embista con todo y altura
					// Charging replaces the vertical correction and push with forward motion only,
					// so the charge height is not chased here.
					newMovement = transform.forward * ChargeSpeed;
				}
				if (gravityMult != 1f) {
					newMovement *= gravityMult;
					// After a gravity change the vertical speed ramps from 0.05 to the scaled
					// value over 0.5 seconds.
					float newY = Mathf.Lerp(0.05f, newMovement.y, (Time.time - alteredGravityAt) / 0.5f);
					newMovement.y = newY;
				}
				collisionFlags = charController.Move(newMovement * Time.deltaTime);
			}
		}
	}

	public void MakeJump() {
		base.MakeJump();
		if (playerLikeGravity) {
			PlayerLikeMakeJump();
		}
	}

	void PlayerLikeMakeJump() {
		RestoreGravity();
		if (firstJump) {
			firstJumpHeight = startJumpHeight;
		}
		firstJump = false;
	}

	void PlayerLikeGravity() {
		if (charController) {
			bool isGrounded = charController.isGrounded;
			bool prevGrounded = IsGrounded;

			const float fallMult = 4.5f, fallMult2 = 3f;
			float deltaTime = Time.deltaTime;

			// Jump and Fall
			if ((firstJump ? (startJumpHeight + fallMult2 <= transform.position.y || IsTouchingCeiling) : (startJumpHeight + fallMult <= transform.position.y || IsTouchingCeiling)) && jumpState != JumpState.GoingDown) {
				jumpState = JumpState.GoingDown;
			}

			verticalSpeed -= gravity * deltaTime;
			float newVertSpeed = Mathf.Max(-maxFallSpeed, verticalSpeed);
			if (jumpState == JumpState.GoingUp) {
				newVertSpeed = jumpSpeed;
			}
			verticalSpeed = newVertSpeed;

			RaycastHit groundCheck = new RaycastHit();
			// The sphere cast starts one unit up so it still hits ground the controller is already
			// touching.
			if (Physics.SphereCast(transform.position + Vector3.up, charController.radius, -Vector3.up, out groundCheck, charController.center.y - 0.1f, playerLikeGravityLayer)) {
				// Landing on Enemy or Both tagged colliders does not count as ground.
				bool goodTag = groundCheck.collider.tag != "Enemy" && groundCheck.collider.tag != "Both";
				if (goodTag && jumpState == JumpState.Grounded) {
					isGrounded = true;
				}
			}
				 
			Vector3 newMovement = new Vector3(0, newVertSpeed, 0);
			if (blockGravity) {
				// A tiny upward value keeps the controller moving, without falling, while gravity
				// is blocked.
				newMovement.y = 0.001f;
			}
			if (newMovement.y < 0 && gravityMult != 1f) {
				newMovement *= gravityMult;
				float newY = Mathf.Lerp(0.05f, newMovement.y, (Time.time - alteredGravityAt) / 0.5f);
				newMovement.y = newY;
			}
			newMovement *= deltaTime;
			
			// Push movement is discarded, not applied, in this gravity mode.
			pushMov = Vector3.zero;
			collisionFlags = charController.Move(newMovement);
			if (isGrounded || prevGrounded) {//Si toca el suelo deja la gravedad en 0
				if (jumpState != JumpState.GoingUp) {
					SetGrounded();
				}
			}
			if (isGrounded && jumpState != JumpState.GoingUp) {
				startJumpHeight = transform.position.y;
			}
			const float maxDist2Fall = 2f;
			// Dropping more than 2 units below the last ground height starts the fall animation,
			// unless already landing.
			if (startJumpHeight - transform.position.y > maxDist2Fall && !isInState("Base Layer.land")) {//negativo tambien
				jumpState = JumpState.GoingDown;
				ActivateAnimCondition("fall");
			}
			// Uses the grounded state from before this frame's move, so the animator lags one
			// frame.
			animator.SetBool("grounded", prevGrounded);
		}
	}

	public override void FaceTarget(Movement mov, bool hasRangedFacing) {
		if (mov == Movement.Against || mov == Movement.Towards) {
			lookHere = Direction2Target() * (int)mov;
			forceRotation = true;
		} else if (mov == Movement.Special) {
			// Distance to the look place is measured from here in Arriving2LookPlace.
			origLookPlace = transform.position;
			lookHere = Direction2(GetSpecialLookPlace().position);
			forceRotation = true;
		}
	}

	/// <summary>
	/// Obtiene un sitio (transform) al cual mirar o el jugador.
	/// </summary>
	/// <returns>The special look place.</returns>
	Transform GetSpecialLookPlace() {
		//Obtiene lo que mirará esta vez
		if (specialLookType == 1) {
			int newLookPlace = -1;
			do {
				// The upper bound is exclusive, so Length itself is a valid result meaning the
				// target.
				newLookPlace = Random.Range(0, specialLookPlaces.Length + 1);
			} while (specialLookPlaces.Length > 0 && newLookPlace == lastSpecialLookPlace);
			lastSpecialLookPlace = newLookPlace;

			if (newLookPlace < specialLookPlaces.Length && specialLookPlaces[newLookPlace] != null) {
				lastDistance2LookPlace = DistanceWithoutY(transform.position, specialLookPlaces[newLookPlace].position);
				return specialLookPlaces[newLookPlace];
			}
		} else if (specialLookType == 2) {
			lastDistance2LookPlace = DistanceWithoutY(transform.position, specialLookPlaceFocused.position);
			return specialLookPlaceFocused;
		}
		lastDistance2LookPlace = DistanceWithoutY(transform.position, target.position);
		return target;
	}

	/// <summary>
	/// Verifica si está cerca del lugar especial.
	/// </summary>
	/// <returns><c>true</c>, si llegó, <c>false</c> por el contrario.</returns>
	public bool Arriving2LookPlace() {
		// Arrived when the distance walked from the start is within 0.5 of the flat distance to
		// the place.
		return Vector3.Distance(transform.position, origLookPlace) >= (lastDistance2LookPlace - 0.5f);
	}

	protected override void setNewAnimationValues(string newAnim) {
		base.setNewAnimationValues(newAnim);

		foreach(string cond in movementConditions) {
			// Only the condition named like the new animation is turned on; the other movement
			// conditions are turned off.
			SetConditionState(cond, cond == newAnim);
		}
	}

	/// <summary>
	/// Pone en false las condiciones en lastCondition menos las que eran necesarias para mantenerse en newAnim
	/// </summary>
	/// <returns>The new anim conditions we need to stay in that anim, returns empty if it's no necessary.</returns>
	/// <param name="newAnim">New animation.</param>
	protected override string[] CheckLastConditions(string newAnim) {
		//Retorna un array de las condiciones que siguen activas porque si son necesarias para la animación actual
		string[] newAnimConds = new string[]{};
		//Pone en false las condiciones en lastCondition menos las que el nuevo animInfo puede acomodar o son necesarias (por ejemplo minorhurt)
		foreach (string cond in lastCondition) {
			string condName = cond;
			// A minor hurt taken in the air on a grounded enemy becomes a hard hurt.
			if (condName == "minorhurt" && !IsFlying() && !animator.GetBool("grounded")) {
				condName = "hardhurt";
				animator.SetBool(cond, false);
				animator.SetBool(condName, true);
			}
			// A condition stays set if the current animation needs it from its first frame or it
			// is a hurt still needed.
			bool isNecesary = currAnimInfo != null ? startsOnFrame0(condName, currAnimInfo) : false;
			if (HurtConditions(condName, newAnim))
				isNecesary = true;

			if (!string.IsNullOrEmpty(condName) && !isNecesary) {
				animator.SetBool(condName, false);
			} else if (isNecesary) {
				System.Array.Resize(ref newAnimConds, newAnimConds.Length + 1);
				newAnimConds[newAnimConds.Length - 1] = condName;
			}
		}
		return newAnimConds;
	}
	protected override bool meetsRequeriments (string animRef, float extraKi, float extraZeon) {
		return true;
	}

	protected override bool otherRequeriments(string animRef, float extraKi, float extraZeon) {
		return true;
	}

	public override void ConsumeCosts(int ki, int zeon) {
		
	}

	protected override string GetSkillCondition(string cancelCond) {
		return cancelCond;
	}

	protected override bool TransformationAllowed() {
		return false;
	}

	protected override float MessengerMult() {
		// Indexed by the number of dead messengers, so messengersAttack needs an entry for every
		// count that can occur.
		return enemyAttr.messengersAttack.Length > 0 ? enemyAttr.messengersAttack[pData.DeadMessengers()] : 0f;
	}

	public void SetGrounded() {
		verticalSpeed = minVerticalSpeed;
		if (jumpState != JumpState.Grounded) {
			// The jump start height is taken only on the frame of landing.
			startJumpHeight = transform.position.y;
		}
		jumpState = JumpState.Grounded;
	}

	public bool OnAir() { return IsFlying() || !animator.GetBool("grounded"); }

	/// <summary>
	/// Devuelve la diferencia de altura entre el enemigo y un jugador
	/// </summary>
	/// <param name="playerTrans">Player trans.</param>
	public float GetYDiff(Transform playerTrans) { return transform.position.y - playerTrans.position.y; }
}
