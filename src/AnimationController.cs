/*
 * Drives gameplay that is timed by animation, for one character. On each Update it reads the first
 * clip on Animator layer 0. When that clip changes, it finishes the outgoing animation's pending
 * windows and loads the AnimInfo whose name matches the new clip. It then checks that AnimInfo's
 * defense, hit, sound, message, effect, combo, transformation and skill windows against the time
 * elapsed in the clip. Animator bools that this controller turns on are tracked in lastCondition,
 * so an animation change can clear them or carry them over. Gravity, jumps and pushes are then
 * applied through the CharacterController, while subclasses supply the cost, requirement, facing
 * and transformation rules.
 */
using UnityEngine;
using System;
using System.Collections;
using PathologicalGames;


/// <summary>
/// Subclasses implement the abstract cost, requirement, facing and transformation hooks, and
/// CheckAnim calls them at the clip times that the AnimInfo windows define.
/// </summary>
public abstract class AnimationController : MonoBehaviour {
	/// <summary>
	/// Each entry is matched to the playing clip by name through FindListItem, and the first match
	/// drives all window processing for that clip.
	/// </summary>
	public AnimInfo[] arrAnimInfo;
	public bool rotateAlsoY;
	public AudioClip skillBlockedSound;
	protected Animator animator;
	/// <summary>
	/// Refreshed from layer 0 on every CheckAnim, so GetAnimTime reports the state as of the last
	/// processed Update.
	/// </summary>
	private AnimatorStateInfo currAnimState;
	protected AnimInfo currAnimInfo;
	/// <summary>
	/// Length in seconds of the first layer-0 clip, captured once at each animation change and zero
	/// when no clip is present; the local of the same name in CheckAnim shadows it.
	/// </summary>
	private float clipTime;
	/// <summary>
	/// Animator bool parameters this controller set to true and has not yet released;
	/// SetLastCondition appends without removing duplicates, and animation changes prune the array.
	/// </summary>
	protected string[] lastCondition;
	protected CommandController commandController;
	protected CharacterController charController;
	protected float verticalSpeed;
	protected float startJumpHeight;
	protected CollisionFlags collisionFlags;
	protected Transform target;
	protected Transform lastClosestTarget;
	protected Transform closestTarget;
	/// <summary>
	/// Set by ForceAnimCondition when the requested animation is already playing, so the next wrap
	/// of the clip is treated as a fresh start.
	/// </summary>
	protected bool forceOnLoop;
	protected bool allowsRotation;
	protected bool autoRotates;
	protected bool acumSlow;
	protected GameObject pushRef;
	/// <summary>
	/// Random offset, drawn at each animation change within plus or minus fAnimSpRange, that is
	/// added to the base animator speed.
	/// </summary>
	protected float speedRangeUsed;
	protected bool justJumped;
	public string[] hurtConditions;
	public string[] chargedConditions;
	public Transform alternativeRefPoint;
	protected LevelEnemies lvlEnemies;
	protected PersistentData pData;
	protected int hitNum;
	public bool bigBoy;
	public float rotationSpeed = 25f;
	protected float animRotationMult = 1f;
	private static SpawnPool effectsPool = null;
	public float gravity = 60f;
	public float maxFallSpeed = 20f;
	public float minVerticalSpeed = -0.5f;
	/// <summary>
	/// Clip name seen by the previous CheckAnim; a different name this frame triggers
	/// setNewAnimationValues.
	/// </summary>
	protected string lastAnim = String.Empty;
	protected JumpState jumpState = JumpState.Grounded;
	protected string previousAnim = String.Empty;
	public float jumpHeight = 6f;
	public float jumpSpeed = 50f;
    public float acumSlowPercent = 0.25f;
	/// <summary>
	/// Clip time of the last processed frame, reset to -1 on each change so the first frame always
	/// counts as moving forward; a later time below it means the clip wrapped.
	/// </summary>
	private float lastAnimTime = -1f;
	/// <summary>
	/// Condition name that makes CheckAnim reinitialize even though the clip name did not change;
	/// setNewAnimationValues clears it first, so it acts once.
	/// </summary>
	private String newAnimForced = string.Empty;
	protected bool blockGravity;
	/// <summary>
	/// Displacement per second gathered by PushPosition during this frame; ApplyGravity adds it to
	/// the move and then clears it.
	/// </summary>
	protected Vector3 pushMov = Vector3.zero;
	protected float gravityMult = 1f;
	/// <summary>
	/// Time the gravity multiplier last changed; ApplyGravity blends the scaled fall speed in over
	/// 0.5 seconds from this moment.
	/// </summary>
	protected float alteredGravityAt = -1f;
	public string lastAirCombo = "aircombo3";
	public string lastGroundCombo = "combo3";
	protected bool firstJump = true;
	/// <summary>
	/// Set to false when the loaded scene is named Loading, in which case Update does nothing.
	/// </summary>
	private bool updateIt = true;
    protected bool allowedSkill0 = true;
    protected float lastBlockedSound = -1f;
    /// <summary>
    /// Slot i of an assignedSkills array is triggered by the command at index i here, so slot order
    /// decides the input.
    /// </summary>
    protected string[] skillCmd = {"skill0", "skill1", "skill2", "skill3"};

	protected abstract string GetSkillCondition(string cancelCond);
	protected abstract bool meetsRequeriments(string animRef, float extraKi, float extraZeon);
	protected abstract bool otherRequeriments(string animRef, float extraKi, float extraZeon);
	public abstract void ConsumeCosts(int ki, int zeon);
	public abstract void FaceTarget(Movement mov, bool hasRangedFacing);
	protected abstract bool TransformationAllowed();

	public virtual Transform currentTarget {	// Agarramos la posición del target si tenemos, si no tenemos usamos la más cercana
		get { return (target != null)? target : closestTarget; }
	}


	/// <summary>
	/// Looked up in PoolManager's "Effect" pool on first use, then cached in the static field that
	/// all controllers share.
	/// </summary>
	public static SpawnPool EffectPool {
		get {
			if(effectsPool == null) {
				effectsPool = PoolManager.Pools ["Effect"];
			}
			return effectsPool;
		}
	}

	// Flags que detectan si estamos tocando suelo o techo
	public bool IsGrounded
	{
		// Contact from the last CharacterController.Move; it reports false during GoingUp, so the
		// first frames of a jump are not read as landing.
		get { return (collisionFlags & CollisionFlags.CollidedBelow) != 0 && jumpState != JumpState.GoingUp; }
	}

	public bool IsTouchingCeiling
	{
		get { return (collisionFlags & CollisionFlags.CollidedAbove) != 0; }
	}

	/// <summary>
	/// alternativeRefPoint falls back to this transform, so direction, jump height and effect
	/// placement always have a reference point.
	/// </summary>
	public void Awake () {
		CheckAnimator();
		commandController = GetComponent<CommandController> ();
		charController = GetComponent<CharacterController> ();
		lvlEnemies = LevelEnemies.GetLevelEnemies ();
		pData = PersistentData.FindPersistenData ();

		if (alternativeRefPoint == null) {
			alternativeRefPoint = transform;
		}
			
		RestoreDefaultValues ();
		updateIt = Application.loadedLevelName != "Loading";
	}

	/// <summary>
	/// Clears tracked conditions, turns off every hit-window weapon, and empties each assigned
	/// skill slot whose condition matches no allowedSkills entry.
	/// </summary>
	public void RestoreDefaultValues() {
		lastAnim = String.Empty;
		lastCondition = new string[0];
		newAnimForced = String.Empty;

		foreach(AnimInfo aInfo in arrAnimInfo) {
			foreach (HitWindow hWnd in aInfo.arrHitWnds) {
				if(hWnd.gobjWeapon != null) hWnd.gobjWeapon.SetActive(false);
			}
            for(int i=0;i<aInfo.assignedSkills.Length;i++) {
                SkillWindow skillWnd = aInfo.assignedSkills[i];
                bool skillFound = false;
                foreach(SkillWindow wndSkill in aInfo.allowedSkills) {
                    if(skillWnd != null && skillWnd.condition == wndSkill.condition) {
                        skillFound = true;
                    }
                }

                // The slot is set to null rather than removed, so the remaining slots keep their
                // index into skillCmd.
                if(!skillFound) aInfo.assignedSkills[i] = null;
            }
		}
		lastCondition = new string[0];
	}

	public void CheckAnimator () {
		animator = GetComponentInChildren<Animator> ();
	}

	/// <summary>
	/// Spawns a child object at the character with a fresh AudioSource that copies the 3D settings
	/// of the AudioSource on this object, which must exist, then lets the PlaySound component play
	/// the clip and destroy the object.
	/// </summary>
	public void PlaySound(AudioClip sound, float volume, float pitch) {
		GameObject soundObj = new GameObject("Snd:" + sound.name);
		soundObj.transform.parent = transform;
		soundObj.transform.localPosition = Vector3.zero;
		AudioSource newSource = soundObj.AddComponent<AudioSource>();
		AudioSource baseSource = GetComponent<AudioSource>();
		PlaySound soundPlayer = soundObj.AddComponent<PlaySound>();
		soundPlayer.pitch = pitch;
		newSource.minDistance = baseSource.minDistance;
		newSource.maxDistance = baseSource.maxDistance;
		newSource.rolloffMode = baseSource.rolloffMode;
		newSource.spatialBlend = baseSource.spatialBlend;
		newSource.spread = baseSource.spread;
		soundPlayer.playAudio = sound;
		soundPlayer.volume = volume;
		soundPlayer.destroyOnDisable = true;
		soundPlayer.destroyAfterSound = true;
		soundPlayer.PlayTheSound();
	}

	/// <summary>
	/// Coroutine that waits waitTime seconds of scaled time and then destroys the object; it only
	/// runs when started through StartCoroutine.
	/// </summary>
	private IEnumerator DestroyIn(GameObject toDestroy, float waitTime) {
		yield return new WaitForSeconds(waitTime);
		Destroy(toDestroy);
	}

	/// <summary>
	/// CheckAnim runs before ApplyGravity, so pushes and gravity changes that windows trigger this
	/// frame go into this frame's Move.
	/// </summary>
	public void Update() {
		if(updateIt) {
			CheckAnim();
			ApplyGravity();
		}
	}

	/// <summary>
	/// Takes the fractional part of normalizedTime times the state length; for example, a
	/// normalizedTime of 2.25 on a 0.8 s state gives 0.25 × 0.8 = 0.2 s into the current loop.
	/// </summary>
	public float GetAnimTime() {
		float currAnimTime = currAnimState.normalizedTime - Mathf.Floor (currAnimState.normalizedTime);
		float animTime = currAnimTime * currAnimState.length;
		return animTime;
	}

	/// <summary>
	/// With a speed sphere at level n &gt; 0 it uses skillSpeeds[n-1], so level 2 reads
	/// skillSpeeds[1]; with level 0 or no sphere it uses fAnimSpeed.
	/// </summary>
	protected float GetAnimSpeed(AnimInfo currAnimInfo) {
		if(currAnimInfo.skillSpeed != ImproveSkill.None) {
			LvlImprove sphere = pData.FindSphere(currAnimInfo.skillSpeed);
			if(sphere.nivel > 0) {
				return currAnimInfo.skillSpeeds[sphere.nivel - 1];
			}
		}
		return currAnimInfo.fAnimSpeed;
	}

	private void CheckAnim() {
		string animName = getCurrAnim ();
		// Reinitializes when the clip name changed, or when it equals a condition that
		// ForceAnimCondition asked to restart.
		if (lastAnim != animName || animName == newAnimForced) {
			setNewAnimationValues(animName);
		}
		lastAnim = animName;
		currAnimState = getCurrAnimState ();
        // Base speed plus the random offset, times acumSlowPercent while acumSlow is on; for
        // example, (1.2 - 0.1) × 0.25 = 0.275. With no AnimInfo the base is 1.
        animator.speed = ((currAnimInfo != null)? GetAnimSpeed(currAnimInfo) + speedRangeUsed : 1f) * (acumSlow? acumSlowPercent : 1f);
		float currAnimTime = currAnimState.normalizedTime - Mathf.Floor (currAnimState.normalizedTime);	// 0 a 1	fraccionario del tiempo actual
		// Window bounds such as onFrame, offFrame and iFrame are compared against this value,
		// which is in seconds into the clip.
		float clipTime = currAnimTime * this.clipTime;	// Este tiempo es el del clip, no el de la transición del animator
		
		// A wrap while forceOnLoop is set counts as a new start, so the windows re-arm and the
		// forced conditions are handled again.
		if ((lastAnimTime > clipTime) && forceOnLoop) {	// Si el animator ciclo el clip, cancelamos el forced onLoop y reseteamos las condiciones
			setNewAnimationValues(animName);
		}
		if(currAnimInfo != null) {
			// A non-looping clip stops processing once time runs backwards, because lastAnimTime
			// is no longer updated; a looping clip re-arms its windows on each wrap.
			if(currAnimInfo.isLoop || !(lastAnimTime > clipTime)) {
				if(lastAnimTime > clipTime) {
					currAnimInfo.SetUncheckeds();
				}
				// The first rotation range that contains the time sets the multiplier from
				// rotationSpeed at the same index; outside every range the multiplier is 0.
				bool rotationFound = false;
				if(currAnimInfo.allowsRotation != null) {
					for(int i=0;i<currAnimInfo.allowsRotation.Length;i++) {
						FrameRange fRange = currAnimInfo.allowsRotation[i];
						if(clipTime >= fRange.onFrame && clipTime <= fRange.offFrame) {
							animRotationMult = currAnimInfo.rotationSpeed[i];
							rotationFound = true;
							break;
						}
					}
				}
				allowsRotation = rotationFound;
				if(!allowsRotation) animRotationMult = 0f;

                // Each defense fires once when its onFrame is reached; a negative onFrame never
                // fires on time and only fires on the forced paths.
                foreach (DefenseWindow defense in currAnimInfo.uncheckedDef) {
                    if (defense.onFrame >= 0f && defense.onFrame <= clipTime) {
                        UseDefense(defense.defenseType);
                        currAnimInfo.Check(defense);
                    }
                }
				foreach (HitWindow hWnd in currAnimInfo.arrHitWnds) {
                    // A hit window with a skill requirement applies only when the sphere level
                    // equals skillLvlReq exactly, not when it is higher.
                    if(hWnd.skillReq == ImproveSkill.None || pData.FindSphere(hWnd.skillReq).nivel == hWnd.skillLvlReq) {
                        bool activeState = false;

                        foreach(FrameRange fRange in hWnd.frameRange) {
                            if(clipTime >= fRange.onFrame && clipTime <= fRange.offFrame) {
                                activeState = true;
                                break;
                            }
                        }

                        // The weapon object is active only inside one of the ranges; each
                        // activation bumps hitNum so it carries its own hit number, and sends
                        // damageInfo through ActiveWeapon.
                        if(!activeState) {
							if(hWnd.gobjWeapon != null)	hWnd.gobjWeapon.SetActive(false);
						} else {
							if(hWnd.gobjWeapon != null){
								if(!hWnd.gobjWeapon.activeSelf) {
									hWnd.gobjWeapon.SetActive(true);
									hWnd.damageInfo.gobjSender = gameObject;
									hitNum++;
									hWnd.damageInfo.hitNum = hitNum;
									hWnd.damageInfo.messengerMult = MessengerMult();
									hWnd.gobjWeapon.SendMessage("ActiveWeapon", hWnd.damageInfo);
								} else if(hWnd.refreshWeapon) {
									hWnd.gobjWeapon.SetActive(false);
									hWnd.gobjWeapon.SetActive(true);
								}
							}
						}
                    }
				}
				if (currAnimInfo.arrSoundWnds != null) {
					foreach (SoundAnimWindow sWnd in currAnimInfo.uncheckedSound) {
						if (clipTime >= sWnd.iFrame) {
                            // With fPitchRange above zero the pitch is spread uniformly around the
                            // base; for example, base 1 and range 0.1 give a pitch between 0.9 and
                            // 1.1.
                            float usePitch = sWnd.fPitchRange > 0f ? sWnd.fPitchBase + UnityEngine.Random.Range(-1f, 1f) * sWnd.fPitchRange : sWnd.fPitchBase;
							PlaySound (sWnd.acSound, sWnd.fVolume * GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes, usePitch);
							currAnimInfo.Check (sWnd);
						}
					}
				}

				// Cleared before the message windows run, so a MakeJump sent by one of them this
				// frame stays visible until the next processed frame.
				justJumped = false;
				if (currAnimInfo.arrMsgWnds != null) {
					foreach (MessageAnimWindow mWnd in currAnimInfo.uncheckedMsg) {
						// A negative iFrame turns a message window off on every path, including
						// the forced ones.
						if (clipTime >= mWnd.iFrame && mWnd.iFrame >= 0f) {
							gameObject.SendMessage (mWnd.strMessage);
							currAnimInfo.Check (mWnd);
						}
					}
				}
				if (currAnimInfo.arrEffWnds != null) {
					// The window is marked as handled once its time passes, even when the prefab
					// is null or the conditions fail, so it is not retried later in the same run.
					foreach (EffectWindow effW in currAnimInfo.uncheckedEff) {
						if (clipTime >= effW.iFrame) {
							if(effW.effPrefab != null) {
                                if(MeetsConditions(effW.conditions)) {
									if(effW.effParent != null) {
										// With a parent, position and rotation are local to that
										// parent. Otherwise the offset is in the reference point's
										// space, and the rotation is prefab × window, with the
										// caster's rotation in front unless ignoreCasterRotation
										// is set.
										SpawnEffect(effW.effPrefab, effW.position, effW.effPrefab.transform.rotation * effW.rotation, effW.effParent, effW.setOrigen);
									} else {
										SpawnEffect(effW.effPrefab, GetRefTransform().position + GetRefTransform().TransformDirection(effW.position), 
											(effW.ignoreCasterRotation)? effW.effPrefab.transform.rotation * effW.rotation
											:GetRefTransform().rotation * effW.effPrefab.transform.rotation * effW.rotation, null, effW.setOrigen);
									}
								}
							}
							currAnimInfo.Check (effW);
						}
					}
				}
				// Checked every frame while inside the range and the command is held, so a
				// condition can be appended to lastCondition several times; the removal loop in
				// setNewAnimationValues handles the repeats.
				foreach (CancelComboWindow cWnd in currAnimInfo.arrComboWnds) {
					if(clipTime >= cWnd.iOnFrame && clipTime <= cWnd.iOffFrame && commandController.IsCommand(cWnd.command)) {
						if(cWnd.skillReq == ImproveSkill.None || pData.FindSphere(cWnd.skillReq).nivel > 0) {
							if(string.IsNullOrEmpty(cWnd.nextAnim) || meetsRequeriments(cWnd.nextAnim, 0f, 0f)) {
								animator.SetBool (cWnd.sCancelCondition, true);
								SetLastCondition (cWnd.sCancelCondition);
							} else {
								PlayBlockedSound();
								NotEnoughVisuals(cWnd.nextAnim);
							}
						}
					}
				}
				if(TransformationAllowed() && commandController.IsCommand("transformation") && 
					clipTime >= currAnimInfo.transformWindow.frameRange.onFrame && clipTime <= currAnimInfo.transformWindow.frameRange.offFrame) {
					// The requirement counts as met when there is no sphere, when the sphere is
					// active, or in demo mode.
					bool sphereMeets = currAnimInfo.transformWindow.sphereReq == ImproveSkill.None || pData.FindSphere(currAnimInfo.transformWindow.sphereReq).IsActive() || pData.isDemo;
					// When the requirement is not met, it falls back to the last air or ground
					// combo, depending on the sphere's isAir, and meetsMult makes both costs zero.
					string forcedAnim = (sphereMeets)? currAnimInfo.transformWindow.forcedState : pData.FindSphere(currAnimInfo.transformWindow.sphereReq).isAir? lastAirCombo : lastGroundCombo;
					// For example, a kiCost of 40 with a combo multiplier of 1.5 costs 60, while
					// an unmet requirement costs 0.
					float meetsMult = (sphereMeets)? getComboMult() : 0f;
					float finalKiCost = currAnimInfo.transformWindow.kiCost * meetsMult;
					float finalZeonCost = currAnimInfo.transformWindow.zeonCost * meetsMult;

					// On success, every pending ForceAlways defense, effect, sound and message of
					// the current animation fires now and the weapons turn off, before
					// Transformation moves the state away.
					if(otherRequeriments(forcedAnim, finalKiCost, finalZeonCost)) {
                        foreach (DefenseWindow defense in currAnimInfo.uncheckedDef) {
                            if (defense.msgStyle == MsgStyle.ForceAlways) {
                                UseDefense(defense.defenseType);
                                currAnimInfo.Check(defense);
                            }
                        }
                        foreach (EffectWindow eff in currAnimInfo.uncheckedEff) {
                            if (eff.effPrefab != null && eff.msgStyle == MsgStyle.ForceAlways && MeetsConditions(eff.conditions)) {
                                if (eff.effParent != null) {
                                    SpawnEffect(eff.effPrefab, eff.position, eff.effPrefab.transform.rotation * eff.rotation, eff.effParent, eff.setOrigen);
                                } else {
                                    SpawnEffect(eff.effPrefab, GetRefTransform().position + GetRefTransform().TransformDirection(eff.position),
										(eff.ignoreCasterRotation)? eff.effPrefab.transform.rotation * eff.rotation
										:GetRefTransform().rotation * eff.effPrefab.transform.rotation * eff.rotation, null, eff.setOrigen);
                                }
                                currAnimInfo.Check(eff);
                            }
                        }
                        foreach (SoundAnimWindow sWnd in currAnimInfo.uncheckedSound) {
                            if (sWnd.msgStyle == MsgStyle.ForceAlways) {
                                float usePitch = sWnd.fPitchRange > 0f ? sWnd.fPitchBase + UnityEngine.Random.Range(-1f, 1f) * sWnd.fPitchRange : sWnd.fPitchBase;
                                PlaySound(sWnd.acSound, sWnd.fVolume * GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes, usePitch);
                                currAnimInfo.Check(sWnd);
                            }
                        }
                        foreach (MessageAnimWindow mWnd in currAnimInfo.uncheckedMsg) {
                            if (mWnd.iFrame >= 0f && mWnd.msgStyle == MsgStyle.ForceAlways) {
                                gameObject.SendMessage(mWnd.strMessage);
                                currAnimInfo.Check(mWnd);
                            }
                        }
						foreach (HitWindow hWnd in currAnimInfo.arrHitWnds)	if(hWnd.gobjWeapon != null) hWnd.gobjWeapon.SetActive(false);

                        Transformation(forcedAnim, finalKiCost, finalZeonCost);
                    } else {
						PlayBlockedSound();
						NotEnoughVisuals(forcedAnim);
					}
				}
				// Counts every slot, null ones included, so skillNum always indexes skillCmd by
				// slot position.
				int skillNum = 0;
                foreach (SkillWindow skillWnd in currAnimInfo.assignedSkills) {
					if (skillWnd != null && clipTime >= skillWnd.frameRange.onFrame && clipTime <= skillWnd.frameRange.offFrame && commandController.IsCommand(skillCmd[skillNum]) &&
                            !string.IsNullOrEmpty(skillWnd.condition) && gameObject.activeSelf) {
						if(string.IsNullOrEmpty(skillWnd.nextAnim) || meetsRequeriments(skillWnd.nextAnim, 0f, 0f)) {
							animator.SetBool (skillWnd.condition, true);
							SetLastCondition (skillWnd.condition);
							
							// A skill whose condition is listed as charged passes its slot index,
							// from 0 to 3, to SetBeamState.
							foreach(string condition in chargedConditions) {
								if(skillWnd.condition == condition) {
									SetBeamState(skillNum);
								}
							}
						} else {
							PlayBlockedSound();
							NotEnoughVisuals(skillWnd.nextAnim);
						}
					}
					skillNum++;
				}
				// Cooldown and costs apply once, after the clip passes frameTrigger, whenever
				// triggeredCostsAndCd reports they have not been applied yet.
				if(!currAnimInfo.triggeredCostsAndCd() && clipTime >= currAnimInfo.frameTrigger) {
					currAnimInfo.ApplyCooldown();
					ConsumeCosts(KiCost(currAnimInfo), ZeonCost(currAnimInfo));
				}
				lastAnimTime = clipTime;
			}
		}
	}

	/// <summary>
	/// A reduction sphere at level n &gt; 0 replaces ki with reducedCosts[n-1]; for example, ki 30
	/// at level 1 uses reducedCosts[0]. A ki of 0 or no sphere returns ki unchanged.
	/// </summary>
	protected int KiCost(AnimInfo refAnim) {
		if(refAnim.ki > 0 && refAnim.costReducedBy != ImproveSkill.None) {
			int sphereLevel = pData.FindSphere(refAnim.costReducedBy).nivel;
			
			return (sphereLevel == 0)? refAnim.ki : refAnim.reducedCosts[sphereLevel-1];
		}
		return refAnim.ki;
	}

	/// <summary>
	/// Reads the same reducedCosts table as KiCost once a reduction sphere is levelled.
	/// </summary>
	protected int ZeonCost(AnimInfo refAnim) {
		if(refAnim.zeon > 0 && refAnim.costReducedBy != ImproveSkill.None) {
			int sphereLevel = pData.FindSphere(refAnim.costReducedBy).nivel;

			return (sphereLevel == 0)? refAnim.zeon : refAnim.reducedCosts[sphereLevel-1];
		}
		return refAnim.zeon;
	}

    protected virtual void NotEnoughVisuals(string nextAnim) {

    }

    /// <summary>
    /// Throttled to one play every 0.2 seconds, at plain sfx volume and pitch 1.
    /// </summary>
    void PlayBlockedSound() {
        if(skillBlockedSound != null && Time.time > lastBlockedSound + 0.2f) {
            lastBlockedSound = Time.time;
            PlaySound(skillBlockedSound, GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes, 1f);
        }
    }

    void SetLastCondition(string condition) {
        Array.Resize<string> (ref lastCondition, lastCondition.Length + 1);
        lastCondition [lastCondition.Length - 1] = condition;
    }

    /// <summary>
    /// Removes only the first match by moving the last element into its place and shrinking the
    /// array, so the order of the array is not kept.
    /// </summary>
    void RemoveLastCondition(string condition) {
        int auxCount = 0;
        foreach (string strCondition in lastCondition) {
            if (strCondition == condition) {
                lastCondition [auxCount] = lastCondition [lastCondition.Length - 1];
                Array.Resize<string> (ref lastCondition, lastCondition.Length - 1);
                break;
            }
            auxCount++;
        }
    }

	/// <summary>
	/// Checks layer 0 only, like every state query in this class.
	/// </summary>
	public static bool isInState(Animator anim, string stateName) {
		return anim.GetCurrentAnimatorStateInfo (0).IsName (stateName);
	}

	public bool isInState(string stateName) {
		return animator.GetCurrentAnimatorStateInfo (0).IsName (stateName);
	}

	public bool isInState(string[] stateNames) {
		AnimatorStateInfo curState = animator.GetCurrentAnimatorStateInfo(0);
		foreach (string stateName in stateNames) {
			if(curState.IsName(stateName)) return true;
		}
		return false;
	}

	/// <summary>
	/// Built-in hardhurt and minorhurt, plus any configured hurtConditions.
	/// </summary>
	private bool IsHurtAnim(string animName) {
		if(animName == "hardhurt" || animName == "minorhurt") return true;
		foreach(string hurtCond in hurtConditions) {
			if(hurtCond == animName) return true;
		}

		return false;
	}

	/// <summary>
	/// Before switching, pending windows of the outgoing animation fire if they are ForceAlways, or
	/// ForceIfNoHurt when the new animation is not a hurt animation, so an interruption by a hurt
	/// drops the latter.
	/// </summary>
	protected virtual void setNewAnimationValues(String newAnim) {
		newAnimForced = String.Empty;
		forceOnLoop = false;
		allowsRotation = false;
		autoRotates = false;
		if(currAnimInfo != null) {
            foreach (DefenseWindow defense in currAnimInfo.uncheckedDef) {
                // The && binds tighter than ||, so this reads as (ForceIfNoHurt and not hurt) or
                // ForceAlways.
                if ((defense.msgStyle == MsgStyle.ForceIfNoHurt && !IsHurtAnim(newAnim) || (defense.msgStyle == MsgStyle.ForceAlways))) {
                    UseDefense(defense.defenseType);
                    currAnimInfo.Check(defense);
                }
            }
            foreach (EffectWindow eff in currAnimInfo.uncheckedEff) {
                // Unlike CheckAnim, an effect that fails MeetsConditions here stays unchecked.
                if ((eff.msgStyle == MsgStyle.ForceIfNoHurt && !IsHurtAnim(newAnim) || (eff.msgStyle == MsgStyle.ForceAlways)) && eff.effPrefab != null) {
                    if (MeetsConditions(eff.conditions)) {
                        if (eff.effParent != null) {
                            SpawnEffect(eff.effPrefab, eff.position, eff.effPrefab.transform.rotation * eff.rotation, eff.effParent, eff.setOrigen);
                        } else {
                            SpawnEffect(eff.effPrefab, GetRefTransform().position + GetRefTransform().TransformDirection(eff.position), 
								(eff.ignoreCasterRotation)? eff.effPrefab.transform.rotation * eff.rotation
								:GetRefTransform().rotation * eff.effPrefab.transform.rotation * eff.rotation, null, eff.setOrigen);
                        }
                        currAnimInfo.Check(eff);
                    }
                }
            }
            foreach (SoundAnimWindow sWnd in currAnimInfo.uncheckedSound) {
                if (sWnd.msgStyle == MsgStyle.ForceIfNoHurt && !IsHurtAnim(newAnim) || (sWnd.msgStyle == MsgStyle.ForceAlways)) {
                    float usePitch = sWnd.fPitchRange > 0f ? sWnd.fPitchBase + UnityEngine.Random.Range(-1f, 1f) * sWnd.fPitchRange : sWnd.fPitchBase;
                    PlaySound(sWnd.acSound, sWnd.fVolume * GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes, usePitch);
                    currAnimInfo.Check(sWnd);
                }
            }
            foreach (MessageAnimWindow mWnd in currAnimInfo.uncheckedMsg) {
                if (mWnd.iFrame >= 0f) {
                    if(mWnd.msgStyle == MsgStyle.ForceIfNoHurt && !IsHurtAnim(newAnim) || (mWnd.msgStyle == MsgStyle.ForceAlways)) {
                        gameObject.SendMessage(mWnd.strMessage);
                        currAnimInfo.Check(mWnd);
                    }
                }
            }
			// A weapon not kept by KeepCube turns off. A kept one with a NextAttackInfo receives
			// the enemies already hit, is flagged by keepEnemiesOnActive according to whether an
			// AttackInfo existed, and turns off so the new animation reactivates it. A kept weapon
			// without a NextAttackInfo stays as it is.
			foreach (HitWindow hWnd in currAnimInfo.arrHitWnds) {
				if(hWnd.gobjWeapon == null) continue;
				if(!hWnd.KeepCube(newAnim)) {
					hWnd.gobjWeapon.SetActive(false);
				} else {
					if(hWnd.NextAttackInfo(newAnim) != null) {
						AttackInfo currAttInfo = hWnd.gobjWeapon.GetComponent<AttackInfo>();
						hWnd.NextAttackInfo(newAnim).keepEnemiesOnActive = (currAttInfo != null);
						if(currAttInfo != null) hWnd.NextAttackInfo(newAnim).CopyEnemiesHit(currAttInfo.GetEnemiesHit());
						hWnd.gobjWeapon.SetActive(false);
					}
				}
			}
		}
		// Looked up before currAnimInfo is replaced, because the combo cleanup below still needs
		// the outgoing windows.
		AnimInfo listItem = FindListItem (newAnim);

		if(currAnimInfo != null) {
			// Releases the combo conditions leading to the new animation. The i-- rechecks the
			// element that was swapped in; for example, [a,b,a] with a removed becomes [b].
			foreach (CancelComboWindow comboWnd in currAnimInfo.arrComboWnds) {
				if (comboWnd.nextAnim == newAnim) {
					for (int i = 0; i < lastCondition.Length; i++) {
						if (comboWnd.sCancelCondition == lastCondition [i]) {
							animator.SetBool (lastCondition [i], false);
							lastCondition [i] = lastCondition[lastCondition.Length - 1];
							Array.Resize<string> (ref lastCondition, lastCondition.Length - 1);
							i--;
						}
					}
				}
			}
		}

        AnimatorClipInfo[] clips = animator.GetCurrentAnimatorClipInfo(0);
        // The clip length is captured once here and used as the time scale for the whole run of
        // this animation.
        clipTime = (clips.Length > 0 && clips[0].clip != null)? clips[0].clip.length : 0;
        currAnimInfo = listItem;
		// Hurt conditions that should persist are kept, and all others are turned off on the
		// Animator.
		lastCondition = CheckLastConditions (newAnim);
		lastAnimTime = -1f;
		speedRangeUsed = 0f;
		if (currAnimInfo != null) {
			ApplyRootMotion(currAnimInfo.bRootMotion);
			currAnimInfo.SetUncheckeds();
			FaceTarget(currAnimInfo.facesAtStart, currAnimInfo.hasRangedFacing);
			speedRangeUsed = UnityEngine.Random.Range(-1f, 1f) * currAnimInfo.fAnimSpRange;
			autoRotates = currAnimInfo.autoRotates;
			blockGravity = currAnimInfo.blockGravity;
		}
		// Called from CheckAnim before lastAnim is updated, so this holds the outgoing clip name;
		// on a forced wrap it is the same clip.
		previousAnim = lastAnim;
	}
    
    /// <summary>
    /// Hook that subclasses can override to react to the root-motion flag of each animation.
    /// </summary>
    protected virtual void ApplyRootMotion(bool bRoot) {
        animator.applyRootMotion = bRoot;
    }

    /// <summary>
    /// The base class never flies; subclasses change how hurt conditions are handled in the air.
    /// </summary>
    protected virtual bool IsFlying() {
        return false;
    }

    /// <summary>
    /// Fires the pending effects and sounds marked ForceIfNoHurt or ForceAlways regardless of hurt
    /// state, and leaves defenses, messages and weapons alone.
    /// </summary>
    public void CancelCurrAnimEffectsAndSounds() {
        if(currAnimInfo != null) {
            foreach (EffectWindow eff in currAnimInfo.uncheckedEff) {
                if (eff.effPrefab != null) {
                    if (eff.msgStyle == MsgStyle.ForceIfNoHurt || (eff.msgStyle == MsgStyle.ForceAlways)) {
                        if (MeetsConditions(eff.conditions)) {
                            if (eff.effParent != null) {
                                SpawnEffect(eff.effPrefab, eff.position, eff.effPrefab.transform.rotation * eff.rotation, eff.effParent, eff.setOrigen);
                            } else {
                                SpawnEffect(eff.effPrefab, GetRefTransform().position + GetRefTransform().TransformDirection(eff.position), 
									(eff.ignoreCasterRotation)? eff.effPrefab.transform.rotation * eff.rotation
									:GetRefTransform().rotation * eff.effPrefab.transform.rotation * eff.rotation, null, eff.setOrigen);
                            }
                            currAnimInfo.Check(eff);
                        }
                    }
                }
            }
            foreach (SoundAnimWindow sWnd in currAnimInfo.uncheckedSound) {
                if (sWnd.msgStyle == MsgStyle.ForceIfNoHurt || (sWnd.msgStyle == MsgStyle.ForceAlways)) {
                    float usePitch = sWnd.fPitchRange > 0f ? sWnd.fPitchBase + UnityEngine.Random.Range(-1f, 1f) * sWnd.fPitchRange : sWnd.fPitchBase;
                    PlaySound(sWnd.acSound, sWnd.fVolume * GameConfig.Instance.SfxVolume * GameConfig.Instance.SfxMusicVolumes, usePitch);
                    currAnimInfo.Check(sWnd);
                }
            }
        }
    }

    /// <summary>
    /// A minorhurt taken in the air while not flying is promoted to hardhurt on the Animator. Each
    /// condition HurtConditions keeps goes into the returned array, which replaces lastCondition,
    /// and the rest are set to false.
    /// </summary>
    protected virtual string[] CheckLastConditions(string newAnim) {
		string[] newConditions = new string[0];
		foreach (string condition in lastCondition) {
			string tmpCond = condition;
            if (tmpCond == "minorhurt" && !IsFlying() && !animator.GetBool("grounded")) {
                tmpCond = "hardhurt";
                animator.SetBool(condition, false);
                animator.SetBool(tmpCond, true);
            }
            bool hurtCondition = HurtConditions(tmpCond, newAnim);
            if (!string.IsNullOrEmpty(tmpCond) && !hurtCondition) {
				animator.SetBool (tmpCond, false);
			} else if(hurtCondition) {
				Array.Resize<string>(ref newConditions, newConditions.Length + 1);
				newConditions[newConditions.Length - 1] =  tmpCond;
			}
		}
		return newConditions;
	}

	/// <summary>
	/// Returns true when a marked condition should outlive the change. For example, hardhurt
	/// followed by idle is kept, while hardhurt followed by hardhurt is consumed. A change to parry
	/// always consumes it.
	/// </summary>
	protected bool HurtConditions(string markedCondition, string newAnim) {
		if(newAnim == "hardhurt" && markedCondition == "minorhurt") return false;
        if(newAnim == "parry") return false;
        bool hurtCondition = (markedCondition == "hardhurt" && newAnim != "hardhurt");
        hurtCondition = hurtCondition || (markedCondition == "minorhurt" && newAnim != "minorhurt" && (animator.GetBool("grounded") || IsFlying()));
        hurtCondition = hurtCondition || (!IsFlying() && markedCondition == "minorhurt" && newAnim != "hardhurt" && !animator.GetBool("grounded"));
		foreach(string hurtCond in hurtConditions) {
			hurtCondition = hurtCondition || (markedCondition == hurtCond && newAnim != hurtCond);
		}
		return hurtCondition;
	}

	/// <summary>
	/// Multiplies the transformation ki and zeon costs; the base value leaves them unchanged.
	/// </summary>
	protected virtual float getComboMult() {
		return 1f;
	}

	/// <summary>
	/// Maps each DefenseType to a CommandController call; QuitarTodo resets accumulation,
	/// invulnerability, parry and interruptibility together, and values not listed do nothing.
	/// </summary>
	protected virtual void UseDefense(DefenseType def) {
        switch (def) {
		case DefenseType.Vulnerable:
			commandController.SetInvulnerable (false);
			break;
		case DefenseType.Invulnerable:
			commandController.SetInvulnerable (true);
			break;
		case DefenseType.Imparable:
			commandController.SetIninterruptible ();
			break;
		case DefenseType.Parable:
			commandController.SetInterruptible ();
			break;
		case DefenseType.Acumulacion:
			commandController.SetAcumulacion (true);
			break;
		case DefenseType.NoAcumulacion:
			commandController.SetAcumulacion (false);
			break;
		case DefenseType.Parada:
			commandController.SetParry (true);
			break;
		case DefenseType.NoParada:
			commandController.SetParry (false);
			break;
		case DefenseType.QuitarTodo:
			commandController.SetAcumulacion (false);
			commandController.SetInvulnerable (false);
            commandController.SetParry(false);
			commandController.SetInterruptible ();
			break;
		case DefenseType.SoloBearer:
			commandController.AffectedByBearer();
			break;
		case DefenseType.SoloErgo:
			commandController.AffectedByErgo();
			break;
		case DefenseType.SoloRandom:
			commandController.AffectedByRandom();
			break;
		case DefenseType.SoloAmbos:
			commandController.AffectedByBoth();
			break;
		case DefenseType.Breakable:
			commandController.SetBreakable(true);
			break;
		case DefenseType.Unbreakable:
			commandController.SetBreakable(false);
			break;
		case DefenseType.Bloquea:
			commandController.SetBlock(true);
			break;
		case DefenseType.NoBloquea:
			commandController.SetBlock(false);
			break;
		}
	}

	/// <summary>
	/// The first combo window with this condition decides, then the first assigned skill; a
	/// condition found in neither returns false.
	/// </summary>
	protected bool startsOnFrame0(string condition, AnimInfo checkAnimInfo) {
		foreach (CancelComboWindow comboWnd in checkAnimInfo.arrComboWnds) {
			if(condition == comboWnd.sCancelCondition) {
				return comboWnd.iOnFrame == 0f;
			}
		}
		if(checkAnimInfo.assignedSkills != null) {
            foreach (SkillWindow skillWnd in checkAnimInfo.assignedSkills) {
                if (skillWnd != null && condition == skillWnd.condition) {
                    return skillWnd.frameRange.onFrame == 0f;
                }
            }
		}
		return false;
	}

	/// <summary>
	/// Carries a held input into checkAnimInfo. For combos it matches by command, and for skills by
	/// slot index; only windows that open at 0 are set and appended. It needs currAnimInfo to be
	/// set.
	/// </summary>
	protected bool commandFromBefore(string condition, AnimInfo checkAnimInfo, ref string[] newConditions) {
		bool started = false;
		foreach (CancelComboWindow wnd1 in currAnimInfo.arrComboWnds) {
			if(condition == wnd1.sCancelCondition) {
				foreach (CancelComboWindow wnd2 in checkAnimInfo.arrComboWnds) {
					if(wnd1.command == wnd2.command && wnd2.iOnFrame == 0f) {
						animator.SetBool(wnd2.sCancelCondition, true);
						Array.Resize<string>(ref newConditions, newConditions.Length + 1);
						newConditions[newConditions.Length - 1] = wnd2.sCancelCondition;
						started = true;
					}
				}
			}
		}

        if(currAnimInfo.assignedSkills != null && checkAnimInfo.assignedSkills != null) {
            for(int i=0;i<currAnimInfo.assignedSkills.Length;i++) {
                SkillWindow skillWnd1 = currAnimInfo.assignedSkills[i];
                if(skillWnd1 != null && condition == skillWnd1.condition && checkAnimInfo.assignedSkills.Length > i) {
                    SkillWindow skillWnd2 = checkAnimInfo.assignedSkills[i];
                    if(skillWnd2 != null && skillWnd2.frameRange.onFrame == 0f) {
                        animator.SetBool(skillWnd2.condition, true);
                        Array.Resize<string>(ref newConditions, newConditions.Length + 1);
                        newConditions[newConditions.Length - 1] = skillWnd2.condition;
                        started = true;
                    }
                }
            }
        }
		return started;
	}

	/// <summary>
	/// With the defaults, gravity of 60 at dt 0.02 lowers the speed by 1.2 per frame, and Mathf.Max
	/// caps the fall at maxFallSpeed, 20, before any multiplier.
	/// </summary>
	protected virtual void ApplyGravity() {
		if (charController) {
			verticalSpeed -= gravity * Time.deltaTime;

			// While GoingUp, speed is held at jumpSpeed; in this method only a ceiling hit ends
			// the rise.
			if(jumpState == JumpState.GoingUp) {
				verticalSpeed = jumpSpeed;
				if(IsTouchingCeiling) {
					jumpState = JumpState.GoingDown;
					verticalSpeed = minVerticalSpeed;
				}
			} else if (charController.isGrounded) {
				verticalSpeed = minVerticalSpeed;
				jumpState = JumpState.Grounded;
			}
			if(blockGravity) verticalSpeed = minVerticalSpeed;

			Vector3 movement = new Vector3 (0, Mathf.Max (- maxFallSpeed, verticalSpeed), 0);
			// The multiplier applies only when descending and is blended in from 0.05 over 0.5 s.
			// For example, -2 × 5 = -10, and 0.25 s after the change it gives Lerp(0.05, -10, 0.5)
			// = -4.975.
			if (movement.y < 0f && gravityMult != 1f) {
				movement *= gravityMult;
				float smoothcap = Mathf.Lerp(0.05f, movement.y, (Time.time - alteredGravityAt) / 0.5f);
				movement.y = smoothcap;
			}
			// The push is added after gravity scaling, and it is cleared even when the controller
			// is disabled and no Move happens.
			movement += pushMov;
			var deltaTime = Time.deltaTime;
			if(charController.enabled) collisionFlags = charController.Move (movement * deltaTime);
			pushMov = Vector3.zero;
			pushRef = null;
		}
	}
	
	/// <summary>
	/// The first push of a frame is taken whole, y included. Later pushes only raise the x or z
	/// magnitude, one axis at a time; for example, (1,0,-3) then (-2,0,1) gives (-2,0,-3).
	/// </summary>
	public void PushPosition(Vector3 desplazamiento) {
		if(bigBoy) return;
		if (pushMov == Vector3.zero) {
			pushMov = desplazamiento;
		} else {
			if (Mathf.Abs(pushMov.x) < Mathf.Abs(desplazamiento.x)) pushMov.x = desplazamiento.x;
			if (Mathf.Abs(pushMov.z) < Mathf.Abs(desplazamiento.z)) pushMov.z = desplazamiento.z;
		}
	}

	public void PushPosition(Vector3 desplazamiento, GameObject fromHere) {
		if(bigBoy) return;
		PushPosition(desplazamiento);
		pushRef = fromHere;
	}

	
	/// <summary>
	/// Linear search returning the first entry with a matching name, or null when the array is null
	/// or nothing matches.
	/// </summary>
	public AnimInfo FindListItem (string sName) {
		if (arrAnimInfo != null) {
			foreach (AnimInfo animInfo in arrAnimInfo) {
				if (animInfo.name == sName) {
					return animInfo;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Frame rate of the first layer-0 clip, or 30 when no clip is playing.
	/// </summary>
	private float getAnimFrameRate() {
		foreach (AnimatorClipInfo cInfo in animator.GetCurrentAnimatorClipInfo(0)) {
			return cInfo.clip.frameRate;
		}
		return 30f;
	}

	private AnimationClip getCurrClip() {
		foreach (AnimatorClipInfo cInfo in animator.GetCurrentAnimatorClipInfo(0)) {
			return cInfo.clip;
		}
		return null;
	}

	/// <summary>
	/// Name of the first layer-0 clip, or an empty string when no clip is playing.
	/// </summary>
	private String getCurrAnim() {
		foreach (AnimatorClipInfo cInfo in animator.GetCurrentAnimatorClipInfo(0)) {
			return cInfo.clip.name;
		}
		return String.Empty;
	}

	public void Remove(string animName) {
		Debug.Log ("AnimController: Borramos " + animName);
		arrAnimInfo = ListRemove (arrAnimInfo, FindListItem (animName));
	}

	/// <summary>
	/// Returns a new array without the first occurrence of removeInfo, or the same array when it is
	/// null, empty or does not contain it.
	/// </summary>
	protected AnimInfo[] ListRemove (AnimInfo[] arrSrc, AnimInfo removeInfo) {
		int arrLen = (arrSrc != null)? arrSrc.Length : 0;
		if (arrLen == 0)
			return arrSrc;

		AnimInfo[] arrDest = new AnimInfo[arrLen - 1];

		int posInArr = Array.IndexOf (arrSrc, removeInfo);
		if (posInArr == -1)
			return arrSrc;

		Array.Copy (arrSrc, 0, arrDest, 0, posInArr);
		Array.Copy (arrSrc, posInArr + 1, arrDest, posInArr, arrLen - (posInArr + 1));
		return arrDest;
	}

	/// <summary>
	/// Returns the existing entry with the name, or appends and returns a new AnimInfo.
	/// </summary>
	public AnimInfo ObtainOrCreateAnimInfo (string animName) {
		foreach (AnimInfo aInfo in arrAnimInfo) {
			if (aInfo.name == animName) {
				return aInfo;
			}
		}
		AnimInfo newInfo = new AnimInfo (animName);
		arrAnimInfo = ListAdd (arrAnimInfo, newInfo);
		return newInfo;
	}

	/// <summary>
	/// Array.Resize allocates a new array when the source is null, so this also starts an empty
	/// list.
	/// </summary>
	protected AnimInfo[] ListAdd (AnimInfo[] arrSrc, AnimInfo newInfo) {
		int arrLen = (arrSrc != null)? arrSrc.Length : 0;
		Array.Resize (ref arrSrc, arrLen + 1);
		arrSrc [arrLen] = newInfo;
		return arrSrc;
	}

	public AnimatorStateInfo getCurrAnimState() {
		return animator.GetCurrentAnimatorStateInfo (0);
	}

	public bool IsAnimCondition(string condition) {
		return animator.GetBool(condition);
	}

    /// <summary>
    /// The condition is tracked even while the object is inactive, but the Animator is set only
    /// when the object is active.
    /// </summary>
    public void ActivateAnimCondition(string condition) {
        SetLastCondition(condition);
        if(gameObject.activeSelf) animator.SetBool(condition, true);
    }

    /// <summary>
    /// Drops one tracked copy and always clears the Animator bool.
    /// </summary>
    public void RemoveAnimCondition(string condition) {
        RemoveLastCondition(condition);
        animator.SetBool(condition, false);
    }

	public void ForceAnimCondition(string condition) {
		ForceAnimCondition(condition, condition);
	}

	/// <summary>
	/// If the condition is already tracked, the clip named after it will reinitialize. If the
	/// current clip already is animTriggered or the condition, the next wrap reinitializes. It then
	/// tracks and sets the bool.
	/// </summary>
	public void ForceAnimCondition(string condition, string animTriggered) {
		foreach(string strCond in lastCondition) {
			if(strCond == condition) {
				newAnimForced = condition;
			}
		}

		if (getCurrAnim () == animTriggered || getCurrAnim() == condition) {
			forceOnLoop = true;
		}
		
		SetLastCondition (condition);
		animator.SetBool (condition, true);
	}

	public void SetConditionState(string condition, bool state) {
		animator.SetBool (condition, state);
	}

	public void SetIntState(string condition, int newValue) {
		animator.SetInteger (condition, newValue);
	}

	public int GetInt(string condition) {
		return animator.GetInteger (condition);
	}

	public void SetFloatState(string condition, float newValue) {
		animator.SetFloat (condition, newValue);
	}

	public float GetFloatState(string condition) {
		return animator.GetFloat (condition);
	}

	/// <summary>
	/// Points from the reference point toward the explicit target, or toward the closest one when
	/// no target is set.
	/// </summary>
	protected Vector3 Direction2Target () {
		return Direction2(currentTarget.gameObject);
	}

	protected Vector3 Direction2(GameObject dirTarget) {
		return Direction2(dirTarget.transform.position);
	}

	public Vector3 Direction2(Vector3 posTarget) {
		return Direction2(posTarget, GetRefTransform().position);
	}

	/// <summary>
	/// Scales the offset so that the dominant axis becomes ±1 and the others become ratios; for
	/// example, an offset of (4, y, -2) gives (1, 0, -0.5).
	/// </summary>
	public Vector3 Direction2(Vector3 posTarget, Vector3 selfPos) {
		Vector3 FaceDirection = new Vector3 ();
		float tX = posTarget.x - selfPos.x;
		float tY = posTarget.y - selfPos.y;
		float tZ = posTarget.z - selfPos.z;
		float rX = 0f;
		float rY = 0f;
		float rZ = 0f;

		// In flat mode y stays 0, and the result is the zero vector unless both tX and tZ are
		// nonzero.
		if (!rotateAlsoY) {
			if(tX != 0f && tZ != 0f) {
				if(Mathf.Abs(tX) > Mathf.Abs(tZ)) {
					rX = 1f * (tX < 0f? -1 : 1);
					rZ = Mathf.Abs(tZ) / Mathf.Abs(tX) * (tZ < 0f? -1 : 1);
				} else {
					rZ = 1f * (tZ < 0f? -1 : 1);
					rX = Mathf.Abs(tX) / Mathf.Abs(tZ) * (tX < 0f? -1 : 1);
				}
			}
		} else {
			// With y included, ties go to x first and then to z, and a zero offset yields the zero
			// vector.
			if(Mathf.Abs(tX) >= Mathf.Abs(tZ) && Mathf.Abs(tX) >= Mathf.Abs(tY)) {
				if(tX != 0f) {
					rX = 1f * (tX < 0f? -1 : 1);
					rY = Mathf.Abs(tY) / Mathf.Abs(tX) * (tY < 0f? -1 : 1);
					rZ = Mathf.Abs(tZ) / Mathf.Abs(tX) * (tZ < 0f? -1 : 1);
				}
			} else if(Mathf.Abs(tZ) >= Mathf.Abs(tX) && Mathf.Abs(tZ) >= Mathf.Abs(tY)) {
				if(tZ != 0f) {
					rZ = 1f * (tZ < 0f? -1 : 1);
					rY = Mathf.Abs(tY) / Mathf.Abs(tZ) * (tY < 0f? -1 : 1);
					rX = Mathf.Abs(tX) / Mathf.Abs(tZ) * (tX < 0f? -1 : 1);
				}
			} else {
				if(tY != 0f) {
					rY = 1f * (tY < 0f? -1 : 1);
					rZ = Mathf.Abs(tZ) / Mathf.Abs(tY) * (tZ < 0f? -1 : 1);
					rX = Mathf.Abs(tX) / Mathf.Abs(tY) * (tX < 0f? -1 : 1);
				}
			}
		}
		FaceDirection.Set (rX, rY, rZ);
        return FaceDirection;
    }
    
    /// <summary>
    /// Records the start height at the reference point and enters GoingUp, which ApplyGravity then
    /// holds at jumpSpeed.
    /// </summary>
    public void MakeJump () {
        justJumped = true;
        startJumpHeight = GetRefTransform().position.y;
        jumpState = JumpState.GoingUp;
    }

    public JumpState getJumpState() {
        return jumpState;
    }

	public void StartAcumSlow() {
		acumSlow = true;
	}

	public void StopAcumSlow() {
		acumSlow = false;
	}

	/// <summary>
	/// Each gravity setter stamps the time so ApplyGravity can blend the new multiplier in.
	/// </summary>
	public void SlowGravity() {
		alteredGravityAt = Time.time;
		gravityMult = 0.15f;
	}

	public void SpeedUpGravity() {
		alteredGravityAt = Time.time;
		gravityMult = 5f;
	}

	public void UltraGravity() {
		alteredGravityAt = Time.time;
		gravityMult = 10f;
	}

	public void MassiveGravity() {
		alteredGravityAt = Time.time;
		gravityMult = 100f;
	}

	/// <summary>
	/// Resets only the multiplier; alteredGravityAt is left as it was.
	/// </summary>
	public void RestoreGravity() {
		gravityMult = 1f;
	}

	public void DebugGravity() {
		Debug.Log ("GravityMult is " + gravityMult);
	}

    public bool JustJumped {
        get { return justJumped; }
    }

	/// <summary>
	/// Sets bigBoy on this controller and on every child Repeller and drops the pending push;
	/// PushPosition is ignored while this is set.
	/// </summary>
	public void RootRepeller() {
		RootRepeller (true);
		pushMov = Vector3.zero;
	}

	public void UnrootRepeller() {
		RootRepeller (false);
	}

	private void RootRepeller(bool toBigBoy) {
		bigBoy = toBigBoy;
		foreach (Repeller repeller in GetComponentsInChildren<Repeller>()) {
			repeller.UpdateBigBoy (toBigBoy);
		}
	}

    public virtual void ForceStopCharge() {

    }

    public virtual void Transformation(string forcedAnim, float kiCost, float zeonCost) {

    }

    /// <summary>
    /// Jumps straight to the named state in Base Layer without a transition.
    /// </summary>
    public void TransformationForceState(string forcedAnim) {
		animator.Play("Base Layer." + forcedAnim);
	}

    /// <summary>
    /// A charged forcedAnim passes 5 to SetBeamState, outside the slot indices 0 to 3 that
    /// CheckAnim uses.
    /// </summary>
    public void CheckCharged(string forcedAnim) {
        foreach(string condition in chargedConditions) {
            if(forcedAnim == condition) {
                SetBeamState(5);
            }
        }
    }

	protected Transform GetRefTransform() {
		return alternativeRefPoint;
	}

    /// <summary>
    /// After this, currentTarget falls back to closestTarget.
    /// </summary>
    public void RemoveTarget() {
        target = null;
    }

	/// <summary>
	/// Takes the instance from the shared Effect pool. With a parent it is spawned at the
	/// world-space equivalent, then reparented and given local position and rotation.
	/// </summary>
	public Transform SpawnEffect(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent, bool setOrigen) {
		Transform spawnedEffect = null;
		if (parent != null) {
				spawnedEffect = EffectPool.Spawn (prefab.transform, parent.position + parent.TransformDirection(position), parent.rotation * rotation);
				spawnedEffect.parent = parent;
				spawnedEffect.localPosition = position;
				spawnedEffect.localRotation = rotation;
		} else {
			spawnedEffect = EffectPool.Spawn(prefab.transform, position, rotation);
		}

        // Every AttackInfo in the effect, inactive ones included, gets its own incremented hitNum.
        foreach(AttackInfo attInfo in spawnedEffect.GetComponentsInChildren<AttackInfo>(true)) {
            attInfo.SetHitNum(++hitNum);
        }
        if(setOrigen) spawnedEffect.SendMessage("SetOrigen", gameObject, SendMessageOptions.DontRequireReceiver);

		return spawnedEffect;
	}

	public virtual void ResetDoubleJump() {
		firstJump = true;
	}

	protected virtual void SetBeamState(int skillNumButton) {

	}

	/// <summary>
	/// All conditions must hold, so a null or empty array passes; Int compares an Animator integer
	/// and ImproveSkill compares a sphere level, both through MathOperation.
	/// </summary>
	protected bool MeetsConditions(AnimatorConditionWindow[] conditions) {
		if(conditions != null) {
			foreach(AnimatorConditionWindow wndCondition in conditions) {
				switch(wndCondition.variableType) {
					case AnimCndType.Bool:
						if(animator.GetBool(wndCondition.variableName) != wndCondition.variableBool) {
							return false;
						}
						break;
					case AnimCndType.Int:
						if(!PersistentSwitchs.MathOperation(animator.GetInteger(wndCondition.variableName), wndCondition.mathOperation, wndCondition.variableInt)) {
							return false;
						}
						break;
					case AnimCndType.ImproveSkill:
						if(!PersistentSwitchs.MathOperation(pData.FindSphere(wndCondition.variableName).nivel, wndCondition.mathOperation, wndCondition.variableInt)) {
							return false;
						}
						break;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Horizontal distance only; for example, (0,5,0) to (3,0,4) gives 5.
	/// </summary>
	public float DistanceWithoutY(Vector3 origPos, Vector3 targetPos) {
		origPos.y = 0;
		targetPos.y = 0;
		return Vector3.Distance(origPos, targetPos);
	}

	/// <summary>
	/// Value written into damageInfo.messengerMult each time a hit-window weapon activates.
	/// </summary>
	protected virtual float MessengerMult() {
		return 0f;
	}
}
