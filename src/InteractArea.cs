/*
 * Runs scripted cutscenes when the player uses, enters, hits, enables or messages this area, and
 * shows the interact prompt while the player stands inside it. A run goes through PlayCutscene:
 * FindCutscene picks one of the candidate cutscenes, InitParams1 and InitParams2 set up the scene,
 * PerformAllActions steps through its actions through PerformAction or InstantAction, and
 * EndParams then DestroyCut undo the setup. The playingCutscene, skipping, forceFinish and
 * inSubText fields are shared between these coroutines and Update, which turns the skip keys into
 * the skipping flag that every wait loop checks. ForceStop ends a run at once and applies the same
 * teardown inline.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class InteractArea : MonoBehaviour
{
	/// <summary>
	/// Object the player is turned toward on use; a PushObject on it switches the Use path from
	/// cutscenes to pushing.
	/// </summary>
	public GameObject target;
	/// <summary>
	/// Persistent switch raised to triggerValue when a cutscene ends; PS_NULL disables both the
	/// raise and the destroy-on-switch checks.
	/// </summary>
	public E_PSwitchs triggerSwitch = E_PSwitchs.PS_NULL;
	public bool destroyOnSwitch = true;
	public int triggerValue = 1;
		
	public CutscenePlayer cutscene;
	public TriggerMode triggerMode;
	/// <summary>
	/// Cleared by a cutscene with disableTalkboxAfter or by the BlockCutscene message; while false
	/// no trigger mode starts a cutscene.
	/// </summary>
	public bool canPlayCutscene = true;
	/// <summary>
	/// When true, PlayCutscene yields one frame before choosing a cutscene, so the run begins on
	/// the frame after the trigger.
	/// </summary>
	public bool wait1FrameAtStart = true;
	
	public bool rotatesToTargetOnUse;
	public AnimatorSetBool characterReacts;
	public string interactTextId = "InteractExamine";
	
	/// <summary>
	/// Candidate cutscenes chosen by FindCutscene when cutscene is null or playAllPosibleCutscenes
	/// is set.
	/// </summary>
	public CutscenePlayer[] posibleCutscenes;
	public bool playAllPosibleCutscenes;
	
	/// <summary>
	/// While any of these waves is started and not finished, Update treats the area as unusable.
	/// </summary>
	public EnemiesWave[] waveBlockers;
	
	private bool canShowText = true;
	
	private PushObject pushObject;
	private TextManager txtMgr;
	private LevelEnemies lvlEnemies;
	private BarManager barMgr;
	private PersistentData pData;
	private MouseCamera cam;
	private bool isInside;
	/// <summary>
	/// Run state: 0 idle, 1 after the cutscene is queued and granted its turn, 2 once InitParams1
	/// has run. Update only handles skipping and voice volume at 2 or above, and UsingItem is true
	/// for any value above 0.
	/// </summary>
	private int playingCutscene;
	private bool usingItem;
	/// <summary>
	/// Set by Update, Skip or a skip key; every wait loop in the action coroutines exits early
	/// while it is true, and the run clears it when each cutscene ends.
	/// </summary>
	private bool skipping;
	/// <summary>
	/// Volume Update applies to the audio source each frame during a run; -1 means no action sound
	/// has set it yet.
	/// </summary>
	private float desiredVolume = -1f;
	private bool showingInteractText;
	/// <summary>
	/// Set by ForceFinish actions, option exits and single-option actions; it stops the
	/// SetOptionText repeat loop in PerformAllActions.
	/// </summary>
	private bool forceFinish;
	/// <summary>
	/// True while SubText runs, so a forceFinish raised inside a nested option survives until the
	/// outer loop sees it.
	/// </summary>
	private bool inSubText;
	private bool camModelsActive;
	/// <summary>
	/// Set by EndParams when player control should come back; PlayCutscene applies it after its
	/// loop ends.
	/// </summary>
	private bool restoreControl;
	/// <summary>
	/// Set by the DestroyAtEnd message; makes DestroyCut destroy this area whatever the cutscene's
	/// own flags say.
	/// </summary>
	private bool forceDestroy;
	/// <summary>
	/// Seconds after a trigger before the interact prompt may show again.
	/// </summary>
	public float timeToShowInteractAgain = 3.0f;
	/// <summary>
	/// Starts far in the past so the prompt can show on the first frame; with 3 seconds and a
	/// trigger at time 50, the prompt returns at 53.
	/// </summary>
	private float lastTriggerAt = -100;
	
	#region Elements
	private AudioSource audio;
	
	protected CutscenePlayer lastCut;
	/// <summary>
	/// Cutscenes already played, removed from FindCutscene candidates; holds one entry in normal
	/// mode and grows through a play-all pass.
	/// </summary>
	protected List<CutscenePlayer> lastCuts = new List<CutscenePlayer>();
	
	#endregion
	
	// Use this for initialization
	void Awake ()
	{
		// Looks up the shared managers and reads persistent data once; later methods use these
		// references without checking them again.
		cam = MouseCamera.GetMouseCamera();
		lvlEnemies = LevelEnemies.GetLevelEnemies();
		txtMgr = TextManager.FindTextManager();
		barMgr = BarManager.FindBarManager();
		
		if( target != null )
			pushObject = target.GetComponent<PushObject>();
		
		pData = PersistentData.FindPersistenData();
		// Removes the area at load when its switch has already passed the GreaterThan check
		// against triggerValue, so a finished one-shot area does not come back.
		if(triggerSwitch != E_PSwitchs.PS_NULL && destroyOnSwitch && pData.Switchs.GreaterThan(triggerSwitch, triggerValue)){
			UnityEngine.Object.Destroy(this.gameObject);
		}
		
		audio = this.GetComponent<AudioSource>();
	}
	
	protected void Start (){
		// Cutscenes set to TriggerMode.Start run as the scene begins.
		CheckCutsceneTrigger( TriggerMode.Start );
	}
	
	/// <summary>
	/// Null entries are skipped; an empty array returns false.
	/// </summary>
	private bool inWave()
	{
		foreach( EnemiesWave wave in waveBlockers )
			if( wave != null && wave.bStarted && !wave.IsFinished )
				return true;
		return false;
	}
	
	private void CheckCutsceneTrigger(TriggerMode modeTriggered){
		// Starts only when the mode matches and nothing is running; the coroutine is started by
		// name so ForceStop can stop it with StopCoroutine("PlayCutscene").
		if( triggerMode == modeTriggered && playingCutscene == 0 && canPlayCutscene )
			StartCoroutine("PlayCutscene");
	}
	
	/// <summary>
	/// Returns a random cutscene among the highest-priority candidates whose requirements are met,
	/// or null when none qualify. Example: candidates of priority 2, 5 and 5 that all pass give a
	/// random pick between the two of priority 5.
	/// </summary>
	protected CutscenePlayer FindCutscene(){
		List<CutscenePlayer> availableCutscenes = new List<CutscenePlayer>();
		
		//Find a cutscene that doesn't fail the requiriments
		foreach ( CutscenePlayer cut in posibleCutscenes ){
			if( cut != null ){
				// A cutscene without a requirement component always passes this step.
				if( (cut.switchRequisitesNTrigger != null && cut.switchRequisitesNTrigger.AllReqsMet() ) || cut.switchRequisitesNTrigger == null ){
					if( MeetsRequeriments(cut.optionCondition, cut.conditionsNeeded, cut.condNeededValueMustBe) ){
						availableCutscenes.Add(cut);
					}
				}
			}
		}
		
		//Check if we have playAllCutscene activated, and remove last played cutscene for variety
		if( availableCutscenes.Count > 1 || playAllPosibleCutscenes ){
			// A lone candidate is kept for replay in normal mode, but in play-all mode even the
			// last one is removed, so the pass ends once every candidate has played.
			foreach(CutscenePlayer cut in lastCuts.ToArray()){
				availableCutscenes.Remove(cut);
			}
		}
		
		//Find the highest priority
		if( availableCutscenes.Count > 0 ){
			// Priorities below -1000 never beat this start value, so such cutscenes are never
			// picked.
			int maxPriority = -1000;
			foreach ( CutscenePlayer cut in availableCutscenes ){
				if(cut != null){
					if( cut.priority > maxPriority )
						maxPriority = cut.priority;
				}
			}
			
			//Leave only the cutscenes with highest priority
			List<CutscenePlayer> posibleCuts = new List<CutscenePlayer>();
			foreach ( CutscenePlayer cut in availableCutscenes ){
				if(cut != null){
					if( cut.priority == maxPriority )
						posibleCuts.Add(cut);
				}
			}
			
			//Select a random cutscene
			return posibleCuts[UnityEngine.Random.Range(0, posibleCuts.Count)];
		}
		
		//No cutscene available
		return null;
	}
	
	/// <summary>
	/// Main run loop. It picks a cutscene, waits for the player to be grounded and for its turn in
	/// the LevelEnemies queue, sets up, runs the actions, tears down, and in play-all mode repeats
	/// until FindCutscene returns null. It always ends by releasing the queue slot and resetting
	/// the run state.
	/// </summary>
	public IEnumerator PlayCutscene(){
		if(wait1FrameAtStart)
			yield return 0;

		do{
			// A cutscene assigned directly in the inspector is reused each run; only null or
			// play-all mode goes through FindCutscene.
			if(cutscene == null || playAllPosibleCutscenes ){
				cutscene = FindCutscene();
			}

			if(cutscene != null){
				// Waits for landing so setup does not begin mid-jump.
				while( (cutscene.waitUntilGrounded) && lvlEnemies.playerInfo.getJumpState() != JumpState.Grounded ){
					yield return 0;
				}
					
				// Queues this area; with usesPriority set the loop below waits until LevelEnemies
				// reports it as the current cutscene.
				lvlEnemies.AddCutscene(this);

				while( cutscene.usesPriority && lvlEnemies.GetCurrentCutscene() != this ){
					yield return 0;
				}

				playingCutscene = 1;

				//Check if the actions can be played instantly to reduce lag
				if( InstantInitParams(cutscene)){
					InitParams1(cutscene);
					InitParams2(cutscene);
				} else {
					if( cutscene.previousWait > 0 ){
						yield return new WaitForSeconds(cutscene.previousWait);
					}

					InitParams1(cutscene);

					// Fades and the second setup half are skipped when the player has died during
					// the wait.
					if(!lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().IsDead){
						if( cutscene.fadeOut ){
							if( cutscene.artisticFade ){
								yield return StartCoroutine( lvlEnemies.ArtisticFade(0.5f, 0, false) );
							} else {
								yield return StartCoroutine( lvlEnemies.Fade( 0.5f, 0, cutscene.blackFade ? Color.black : Color.white) );
							}
						}
					}

					if(!lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().IsDead){
						if( rotatesToTargetOnUse && target != null ){
							lvlEnemies.playerInfo.LookAt(target);
							cam.BackCamOnce();
							yield return 0;
						}

						InitParams2(cutscene);
					}
				}

				// Menu scenes have no living-player check, so their cutscenes always play.
				if( lvlEnemies.isMenu || !lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().IsDead){
					//Execute all actions
					yield return StartCoroutine(PerformAllActions(cutscene));

					yield return StartCoroutine(EndParams(cutscene));
					DestroyCut(cutscene);

					skipping = false;

					// In normal mode only the cutscene just played is remembered, so the next
					// FindCutscene avoids it when another candidate exists.
					if(!playAllPosibleCutscenes){
						lastCuts.Clear();
						lastCuts.Add(cutscene);
						if(posibleCutscenes.Length > 0){ //There are posible cutscenes so cutscene wont be null, but won't play
							cutscene = null;
						}
					}

					else lastCuts.Add(cutscene);
				}
			}
		}while( cutscene != null && playAllPosibleCutscenes);

		//If we blocked control but couldn't restore it because the cutscene was stoped get the control back
		if( restoreControl ){
			// Control is given back only after every cutscene of a play-all pass has ended, not
			// between them.
			lvlEnemies.RestoreControl();	
			lvlEnemies.ReanimeEnemies();
			lvlEnemies.EnablePause();
			txtMgr.isInCutscene=false;
			restoreControl = false;
		}

		// Restarts the interact prompt delay and frees the queue slot; setting UsingItem false
		// only clears the item flag, since playingCutscene is reset on the line before.
		MarkTriggeredTime();
		lvlEnemies.RemoveCutscene(this);
		playingCutscene = 0;
		UsingItem = false;

		if(playAllPosibleCutscenes){
			if(posibleCutscenes.Length > 0){ //There are posible cutscenes so cutscene wont be null, but won't play
				cutscene = null;
			}
			lastCuts.Clear();
		}
	}
	
	/// <summary>
	/// First setup half: adds the cutscene's child prefab, moves the run state to 2 so Update
	/// starts checking skip input, and shows the skip hint when skipping is allowed.
	/// </summary>
	private void InitParams1(CutscenePlayer currCut){
		//Add childrens to cutscene
		if( currCut.childrens != null ){
			Transform newChildrens = ((GameObject)Instantiate( currCut.childrens )).transform;
			newChildrens.parent = currCut.transform;
			newChildrens.localPosition = Vector3.zero;
			newChildrens.localRotation = Quaternion.identity;
			newChildrens.localScale = new Vector3(1.0f,1.0f,1.0f);
			//we could only do newChildrens.parent = currCut.transform, but this way all the now childrens 
			//receives a call to Start() right now and not when we destroy newChildrens, making transformations
			//and enables\disables work
			for( int i=newChildrens.childCount - 1; i>=0; i-- ){
				// Walks backwards because each reparent removes a child from newChildrens and
				// shifts the later indices down.
				newChildrens.GetChild(i).parent = currCut.transform;
			}
			Destroy(newChildrens.gameObject);
		}
		
		playingCutscene = 2;

		// Pause is disabled while a skippable cutscene runs, since the same pad start button also
		// requests a skip.
		if( currCut.canSkipSequence ){
			txtMgr.ShowSkip();
			
			lvlEnemies.DisablePause();
		}
	}
	
	/// <summary>
	/// Second setup half: applies every hide, block and force flag of the cutscene. EndParams
	/// undoes most of them, each only when its own restore flag is set.
	/// </summary>
	private void InitParams2(CutscenePlayer currCut){
		//Do initial params
		if( currCut.hideMinimap ){
			lvlEnemies.ShowMinimap(false);
		}

		barMgr.ShowComboBar(false);

		if( currCut.movePlayerToCheckPoint )
			lvlEnemies.RestartAtCheckPoint();

		if( !string.IsNullOrEmpty(currCut.msgOnStart) && currCut.startMsgTarget != null ){
			SendMessageTo(currCut.startMsgTarget, currCut.msgOnStart);
		}

		if( currCut.reducesAmbientSounds )
			pData.ReduceAmbientSounds(true, 0.25f, 0.25f);

		// Marks the text manager as in a cutscene, freezes enemies, takes player input and
		// disables pause; EndParams gives them back through restoreControl.
		if( currCut.blockPlayerControl ){
			txtMgr.isInCutscene=true;
			lvlEnemies.PauseEnemies();
			lvlEnemies.StopControl();
			lvlEnemies.DisablePause();
		}

		if( currCut.getCamControlOnStart ){
			GetCameraControl();
		}

		if( currCut.blockCamera )
			cam.forceBackPos = true;

		
		// Switches the active character when the cutscene names one; other values keep the current
		// character.
		if(currCut.playerUsed == PlayerNames.Bearer){
			lvlEnemies.ForceBearer();
		} else if(currCut.playerUsed == PlayerNames.Ergo){
			lvlEnemies.ForceErgo();
		}

		if( currCut.hidePlayerMesh )
			lvlEnemies.HidePlayerMesh();
		
		if( currCut.hideGameGui )
			lvlEnemies.ShowBars(false, false);

		if( currCut.blockInteractText ){
			txtMgr.HideInteractText(true);
		}

		if( currCut.showInferiorBar )
			txtMgr.InferiorBar(true);

		if( currCut.showSuperiorBar )
			txtMgr.SuperiorBar(true);
	}
	
	/// <summary>
	/// True when no previous wait, no fade-out and no turn toward the target are needed. Example:
	/// previousWait 0, fadeOut false and no target gives true; previousWait 0.5 gives false.
	/// </summary>
	bool InstantInitParams(CutscenePlayer currCut){
		return  !( currCut.previousWait > 0 || currCut.fadeOut || (rotatesToTargetOnUse && target != null) );
	}

	/// <summary>
	/// Coroutine form of the same setup PlayCutscene and SubText perform inline: wait, first half,
	/// fade, turn to the target, second half.
	/// </summary>
	IEnumerator InitParams (CutscenePlayer currCut)
	{
		if( currCut.previousWait > 0 ){
			yield return new WaitForSeconds(currCut.previousWait);
		}

		InitParams1(currCut);

		if(!lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().IsDead){
			if( currCut.fadeOut ){
				if( currCut.artisticFade ){
					yield return StartCoroutine( lvlEnemies.ArtisticFade(0.5f, 0, false) );
				} else {
					yield return StartCoroutine( lvlEnemies.Fade( 0.5f, 0, currCut.blackFade ? Color.black : Color.white) );
				}
			}
		}

		if(!lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().IsDead){
			if( rotatesToTargetOnUse && target != null ){
				lvlEnemies.playerInfo.LookAt(target);
				cam.BackCamOnce();
				yield return 0;
			}

			InitParams2(currCut);
		}

		yield return null;
	}
	
	/// <summary>
	/// Teardown for one cutscene, in order: optional fade-out, camera and GUI reset, switch raise,
	/// finish message, interact prompt restore, fade-in, then GUI, control and pause flags. Player
	/// control itself is only flagged here and given back by PlayCutscene.
	/// </summary>
	IEnumerator EndParams (CutscenePlayer currCut)
	{
		if(currCut != null){
			if( currCut.fadeOutB4FadeIn ){
				if( currCut.artisticFade ){
					yield return StartCoroutine( lvlEnemies.ArtisticFade(0.5f, 0, false) );
				} else {
					yield return StartCoroutine( lvlEnemies.Fade( 0.5f, 0, currCut.blackFade ? Color.black : Color.white) );
				}
			}
			
			// Model antialiasing is only turned off when a model action turned it on during this
			// run.
			if( camModelsActive ){
				camModelsActive = false;
				txtMgr.SetModelsAntialiasing(false);
			}
			
			//Try to stop any camera animation
			if( cam.GetComponent<Animation>() != null && cam.GetComponent<Animation>().isPlaying ){
				cam.GetComponent<Animation>().Stop();
			}
			
			// Hides the dialog GUI whatever the cutscene's flags are.
			txtMgr.HideGui(currCut.hideBarsOnHideGui, true);
			
			if( currCut.blockCamera )
				cam.forceBackPos = false;
			
			if( currCut.hidePlayerMesh && currCut.restorePlayerMeshAfter )
				lvlEnemies.RestorePlayerMesh();

			if( currCut.showMinimapAfter )
				lvlEnemies.ShowMinimap(true);

			barMgr.ShowComboBar(true);
			
			//We don't trigger the switch before this, because maybe some switch request is alredy finish, but it we triggered earlier here the cutscene would stop when its suppose to finish
			if( triggerSwitch != E_PSwitchs.PS_NULL ){
				PersistentData.FindPersistenData().Switchs.IncreaseUpTo(triggerSwitch, triggerValue);
			}
			
			if( !string.IsNullOrEmpty(currCut.msgOnFinish) && currCut.finishMsgTarget != null ){
				SendMessageTo(currCut.finishMsgTarget, currCut.msgOnFinish);
			}
			
			if( currCut.reducesAmbientSounds )
				pData.ReduceAmbientSounds(false, 0.25f, 0.25f);
			
			
			// Camera control is returned only if an action took it and the cutscene asks for it
			// back.
			if( txtMgr.ControllingCam && currCut.restoreCamera ){
				txtMgr.ControllingCam = false;
				cam.RestoreCameraControl();
			}
			
			if( currCut.hideBarsAfter ){
				if( currCut.showInferiorBar )
					txtMgr.InferiorBar(false);

				if( currCut.showSuperiorBar )
					txtMgr.SuperiorBar(false);
			}
			
			// Resets the prompt delay and hides the interact button before restoring interact
			// text, so the prompt waits timeToShowInteractAgain before reappearing.
			if( currCut.restoreInteractText ){
				MarkTriggeredTime();
				showingInteractText = false;
				txtMgr.InteractButton(gameObject, interactTextId, false);
				txtMgr.RestoreInteractText();
			}

			// A negative duration is passed for fades in and a positive one for fades out, the
			// same pairing used everywhere else in this class.
			if( currCut.fadeIn ){
				if( currCut.artisticFade ){
					yield return StartCoroutine( lvlEnemies.ArtisticFade(-0.5f, 0, false) );
				} else {
					yield return StartCoroutine( lvlEnemies.Fade( -0.5f, 0, currCut.blackFade ? Color.black : Color.white) );
				}
			}
			
			if( currCut.hideGameGui && currCut.restoreGameGuiAfter )
				lvlEnemies.ShowBars(true, false);
			
			// Deferred to PlayCutscene so that play-all mode keeps control blocked between
			// cutscenes.
			if( currCut.blockPlayerControl && currCut.restorePlayerControl ){
				restoreControl = true;
			}
			
			if( currCut.switchRequisitesNTrigger != null ){
				currCut.switchRequisitesNTrigger.ForceTriggers();
			}

			if(characterReacts != null){
				characterReacts.SetBool();
			}
			
			if(currCut.unloadUnusedAssetsAfter){
				Resources.UnloadUnusedAssets();
			}
			
			if( currCut.canSkipSequence ){
				txtMgr.ForceHideSkip();
				if(currCut.restorePauseOnSkip){
					lvlEnemies.EnablePause();
				}
			}
		}

	}
	
	/// <summary>
	/// After teardown it destroys this component or object when forced, when the cutscene asks or
	/// when it is a switch-driven area, then applies the cutscene's own disable and destroy flags.
	/// </summary>
	void DestroyCut(CutscenePlayer currCut){
		//If cutscene is null and we don't need to destroy this, skip
		if( currCut == null && !forceDestroy )
			return;
		
		// forceDestroy is checked first, so a null cutscene never has its fields read here.
		if( forceDestroy || currCut.destroyAfter || (triggerSwitch != E_PSwitchs.PS_NULL && destroyOnSwitch) ){
			txtMgr.RestorePlayerTransformation();
			if( currCut != null && currCut.destroyOnlyScript )
				Destroy(this);
			else
				Destroy(gameObject);
		}

		if( currCut != null ){
			// Leaves the area in place but stops any later trigger from starting a cutscene.
			if(currCut.disableTalkboxAfter){
				canPlayCutscene = false;
			}

			if( currCut.destroyCutscene ){
				txtMgr.RestorePlayerTransformation();
				Destroy(currCut.gameObject);
			}
		}
	}
	
	/// <summary>
	/// Runs each action whose conditions pass, in order. While skipping, only ignoreSkip and
	/// ForceFinish actions run. Skipped-through and instant actions go through InstantAction, the
	/// rest through the PerformAction coroutine.
	/// </summary>
	public IEnumerator PerformAllActions(CutscenePlayer currCut){
		foreach(CutsceneAction action in currCut.actions){
			//We don't want to continue skipping if we are running an option, so we make skipping = false
			if( action.action == ActionType.SetOptionText && MeetsRequeriments(action.condition, action.conditionsNeeded, action.condNeededValueMustBe) ){
				skipping = false;
			}
			// The condition is checked again, so a SetOptionText whose conditions pass is reached
			// with skipping already cleared.
			if( MeetsRequeriments(action.condition, action.conditionsNeeded, action.condNeededValueMustBe) ){
				if( !skipping || action.ignoreSkip || action.action == ActionType.ForceFinish ){
					do{
						// In a do-while, continue jumps to the loop test, which fails for any
						// action other than SetOptionText, so an instant action runs exactly once.
						if( action.instantAction || skipping ){
							if( action.action != ActionType.SetOptionText ){
								InstantAction(action, currCut);
								continue;
							}
						}
						yield return StartCoroutine(PerformAction( action, currCut ));
						
					}while(action.action == ActionType.SetOptionText && !action.infoOneTimeOption && !forceFinish && !skipping);
					// Inside SubText the flag is kept so the enclosing option loop also stops; at
					// the top level it is cleared after the loop it ended.
					if( forceFinish && !inSubText ){
						forceFinish = false;
					}
				}
			}
		}
	}

	/// <summary>
	/// Ends the current run immediately without waiting. It applies the start setup only if no run
	/// had begun, runs the actions that must not be skipped instantly, then performs the EndParams
	/// and DestroyCut work inline without fades, restoring control at once.
	/// </summary>
	public void ForceStop(){
		// Stops only a PlayCutscene started by name through CheckCutsceneTrigger; nested
		// coroutines it started are not listed here.
		StopCoroutine("PlayCutscene");
		if(cutscene != null){
			//Init params
			if( playingCutscene == 0 && !lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().IsDead ){
				if( cutscene.hideMinimap ){
					lvlEnemies.ShowMinimap(false);
				}
				
				barMgr.ShowComboBar(false);
				
				if( cutscene.movePlayerToCheckPoint )
					lvlEnemies.RestartAtCheckPoint();
				
				if( !string.IsNullOrEmpty(cutscene.msgOnStart) && cutscene.startMsgTarget != null ){
					SendMessageTo(cutscene.startMsgTarget, cutscene.msgOnStart);
				}
				
				if( cutscene.reducesAmbientSounds )
					pData.ReduceAmbientSounds(true, 0.25f, 0.25f);
				
				if( cutscene.blockPlayerControl ){
					txtMgr.isInCutscene=true;
					lvlEnemies.PauseEnemies();
					lvlEnemies.StopControl();
					lvlEnemies.DisablePause();
				}
				
				if( cutscene.getCamControlOnStart ){
					GetCameraControl();
				}
				
				if( cutscene.blockCamera )
					cam.forceBackPos = true;
				
				if(cutscene.playerUsed == PlayerNames.Bearer){
					lvlEnemies.ForceBearer();
				} else if(cutscene.playerUsed == PlayerNames.Ergo){
					lvlEnemies.ForceErgo();
				}
				
				if( cutscene.hidePlayerMesh )
					lvlEnemies.HidePlayerMesh();
				
				if( cutscene.hideGameGui )
					lvlEnemies.ShowBars(false, false);
				
				if( cutscene.blockInteractText ){
					txtMgr.HideInteractText(true);
				}
				
				if( cutscene.showInferiorBar )
					txtMgr.InferiorBar(true);
				
				if( cutscene.showSuperiorBar )
					txtMgr.SuperiorBar(true);
			}
			
			// Actions run when they ignore skipping, or when the cutscene cannot be skipped at
			// all, so their side effects still happen.
			foreach(CutsceneAction action in cutscene.actions){
				if( action.ignoreSkip || !cutscene.canSkipSequence )
					InstantAction(action, cutscene);
			}
			
			if( camModelsActive ){
				camModelsActive = false;
				txtMgr.SetModelsAntialiasing(false);
			}
			
			//Try to stop any camera animation
			if( cam.GetComponent<Animation>() != null && cam.GetComponent<Animation>().isPlaying ){
				cam.GetComponent<Animation>().Stop();
			}
			
			txtMgr.HideGui(cutscene.hideBarsOnHideGui, true);
			
			if( cutscene.blockCamera )
				cam.forceBackPos = false;
			
			if( cutscene.hidePlayerMesh && cutscene.restorePlayerMeshAfter )
				lvlEnemies.RestorePlayerMesh();
			
			if( cutscene.showMinimapAfter )
				lvlEnemies.ShowMinimap(true);
			
			barMgr.ShowComboBar(true);
			
			//We don't trigger the switch before this, because maybe some switch request is alredy finish, but it we triggered earlier here the cutscene would stop when its suppose to finish
			if( triggerSwitch != E_PSwitchs.PS_NULL ){
				PersistentData.FindPersistenData().Switchs.IncreaseUpTo(triggerSwitch, triggerValue);
			}
			
			if( !string.IsNullOrEmpty(cutscene.msgOnFinish) && cutscene.finishMsgTarget != null ){
				SendMessageTo(cutscene.finishMsgTarget, cutscene.msgOnFinish);
			}
			
			if( cutscene.reducesAmbientSounds )
				pData.ReduceAmbientSounds(false, 0.25f, 0.25f);
			
			if( txtMgr.ControllingCam && cutscene.restoreCamera ){
				txtMgr.ControllingCam = false;
				cam.RestoreCameraControl();
			}
			
			if( cutscene.hideBarsAfter ){
				if( cutscene.showInferiorBar )
					txtMgr.InferiorBar(false);
				
				if( cutscene.showSuperiorBar )
					txtMgr.SuperiorBar(false);
			}
			
			if( cutscene.restoreInteractText ){
				txtMgr.HideInteractText(false);
			}
			
			if( cutscene.hideGameGui && cutscene.restoreGameGuiAfter )
				lvlEnemies.ShowBars(true, false);
			
			// Unlike EndParams, control comes back here directly because no run loop is left to
			// apply restoreControl.
			if( cutscene.blockPlayerControl && cutscene.restorePlayerControl ){
				lvlEnemies.RestoreControl();
				lvlEnemies.ReanimeEnemies();
				lvlEnemies.EnablePause();
				txtMgr.isInCutscene=false;	
			}

			if( cutscene.canSkipSequence ){
				txtMgr.ForceHideSkip();
			}
			
			if( cutscene.switchRequisitesNTrigger != null ){
				cutscene.switchRequisitesNTrigger.ForceTriggers();
			}

			if(characterReacts != null){
				characterReacts.SetBool();
			}
			
			if(cutscene.unloadUnusedAssetsAfter){
				Resources.UnloadUnusedAssets();
			}
			
			if( cutscene.destroyAfter || (triggerSwitch != E_PSwitchs.PS_NULL && destroyOnSwitch) ){
				if( cutscene.destroyOnlyScript )
					Destroy(this);
				else
					Destroy(gameObject);
			}
			
			if( cutscene.destroyCutscene ){
				Destroy(cutscene.gameObject);
			}
			
			// Stores the cutscene in lastCut; FindCutscene reads lastCuts instead, so this does
			// not change the next pick.
			skipping = false;
			lastCut = cutscene;
			
			if(posibleCutscenes.Length > 0){ //There are posible cutscenes so cutscene wont be null, but won't play
				cutscene = null;
			}
		}
		
		MarkTriggeredTime();
		lvlEnemies.RemoveCutscene(this);
		playingCutscene = 0;
		UsingItem = false;
	}
	
	/// <summary>
	/// Returns -1 when no cutscene is assigned.
	/// </summary>
	public int GetPriority(){
		return cutscene != null ? cutscene.priority : -1;
	}
	
	/// <summary>
	/// Counts how many conditions pass and compares that count with conditionsNeeded. Equal means
	/// at least, LesserOrEqual means at most, Different means not equal, and any other operator
	/// means exactly. Null or empty conditions always pass.
	/// </summary>
	bool MeetsRequeriments (TalkCondition[] conditions, int conditionsNeeded, SwitchValue operatorType){
		if( conditions == null || conditions.Length == 0 )
			return true;
		
		int numMeetingReqs = 0;
		foreach( TalkCondition condition in conditions ){
			if( MeetsRequeriments(condition) ){
				++numMeetingReqs;
			}
		}
		// Example: 3 conditions, 2 passing, conditionsNeeded 2: Equal gives true, LesserOrEqual
		// gives true, Different gives false, GreaterOrEqual gives true.
		if( operatorType == SwitchValue.Equal){
			return numMeetingReqs >= conditionsNeeded;
		} else if( operatorType == SwitchValue.LesserOrEqual){
			return numMeetingReqs <= conditionsNeeded;
		} else if( operatorType == SwitchValue.Different){
			return !(numMeetingReqs == conditionsNeeded);
		}
		
		return numMeetingReqs == conditionsNeeded;
	}
	
	/// <summary>
	/// A condition passes only when every entry passes; the parallel arrays are indexed by the
	/// conditionType position, so they must all be at least that long.
	/// </summary>
	bool MeetsRequeriments (TalkCondition condition)
	{
		// An empty conditionType array passes. Condition types and switch operators not handled
		// here are ignored.
		for(int i=0; i<condition.conditionType.Length; i++){
			switch( condition.conditionType[i] ){
			case ConditionType.Switch:
				switch( condition.conditionValue[i] ){
				case SwitchValue.Equal:
					if( !pData.Switchs.EqualValue(condition.switchCondition[i], condition.value[i]) )
						return false;
					break;
				case SwitchValue.Different:
					if( pData.Switchs.EqualValue(condition.switchCondition[i], condition.value[i]) )
						return false;
					break;
				case SwitchValue.GreaterOrEqual:
					if( !pData.Switchs.GreaterThan(condition.switchCondition[i], condition.value[i]) )
						return false;
					break;
				case SwitchValue.LesserOrEqual:
					if( !pData.Switchs.LesserThan(condition.switchCondition[i], condition.value[i]) )
						return false;
					break;
				}
				break;
			case ConditionType.Item:
				switch( condition.conditionValue[i] ){
				case SwitchValue.Equal:
					// Item checks compare the amount stored at index itemId in allGear directly.
					if( pData.allGear[condition.itemId[i]].amount != condition.value[i] )
						return false;
					break;
				case SwitchValue.Different:
					if( pData.allGear[condition.itemId[i]].amount == condition.value[i] )
						return false;
					break;
				case SwitchValue.GreaterOrEqual:
					if( pData.allGear[condition.itemId[i]].amount < condition.value[i] )
						return false;
					break;
				case SwitchValue.LesserOrEqual:
					if( pData.allGear[condition.itemId[i]].amount > condition.value[i] )
						return false;
					break;
				}
				break;
			}
		}
		return true;
	}
	
	/// <summary>
	/// Runs a nested cutscene, such as a chosen option, inside the current run. With
	/// useInitEndParams it gets the full setup, teardown and destroy steps; without them only its
	/// start and finish messages are sent around its actions.
	/// </summary>
	public IEnumerator SubText (CutscenePlayer subCut, bool useInitEndParams)
	{
		
		// Keeps forceFinish set across the nested PerformAllActions so the outer option loop can
		// see it.
		inSubText = true;
		if( useInitEndParams ){
			if( InstantInitParams(subCut)){
				InitParams1(subCut);
				InitParams2(subCut);
			} else {
				if( subCut.previousWait > 0 ){
					yield return new WaitForSeconds(subCut.previousWait);
				}

				InitParams1(subCut);

				if(!lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().IsDead){
					if( subCut.fadeOut ){
						if( subCut.artisticFade ){
							yield return StartCoroutine( lvlEnemies.ArtisticFade(0.5f, 0, false) );
						} else {
							yield return StartCoroutine( lvlEnemies.Fade( 0.5f, 0, subCut.blackFade ? Color.black : Color.white) );
						}
					}
				}

				if(!lvlEnemies.PlayerGObj.GetComponent<PlayerAttributes>().IsDead){
					if( rotatesToTargetOnUse && target != null ){
						lvlEnemies.playerInfo.LookAt(target);
						cam.BackCamOnce();
						yield return 0;
					}

					InitParams2(subCut);
				}
			}
		} else {
			if( !string.IsNullOrEmpty(subCut.msgOnStart) && subCut.startMsgTarget != null){
				SendMessageTo(subCut.startMsgTarget, subCut.msgOnStart);
			}
		}
		
		yield return StartCoroutine(PerformAllActions(subCut));
		
		if( useInitEndParams ){
			yield return StartCoroutine(EndParams(subCut));
			DestroyCut(subCut);
		} else {
			if( !string.IsNullOrEmpty(subCut.msgOnFinish) && subCut.finishMsgTarget != null ){
				SendMessageTo(subCut.finishMsgTarget, subCut.msgOnFinish);
			}
		}
		inSubText = false;
	}
	
	/// <summary>
	/// Runs one action as a coroutine: optional waits for the cutscene animation or an event
	/// trigger, an optional sound, the action itself with its minDuration wait, then an optional
	/// wait for input, text hiding and a sound fade. Every wait ends early when skipping is set.
	/// </summary>
	IEnumerator PerformAction(CutsceneAction performAction, CutscenePlayer currCut){
		// Only waits when the cutscene object has an Animation component.
		if( performAction.waitToFinishAnim && currCut.GetComponent<Animation>() != null ){
			while( currCut.GetComponent<Animation>().isPlaying && !skipping ) yield return 0;
		}
		
		// Released by TriggerEvent calling Trigger on actions with this name.
		if( performAction.waitForEventTrigger ){
			while( !performAction.IsTriggered && !skipping ) yield return 0;
		}
		
		if( performAction.playSound != null && !skipping ){
			// Stores the target volume; Update applies it each frame while the run is at state 2
			// and no fade is running.
			desiredVolume = performAction.soundIsVoice ? GameConfig.Instance.VoiceVolume : GameConfig.Instance.SfxVolume;
			audio.clip = performAction.playSound;
			audio.loop = false;
			audio.Play();
		}

		switch ( performAction.action ){
		case ActionType.PlayCameraOnce:
			GetCameraControl();
			
			// The clip is forced to play once and the wait lasts the longer of the clip length and
			// minDuration, e.g. a 2 s clip with minDuration 3 waits 3 s.
			cam.GetComponent<Animation>()[performAction.name].wrapMode = WrapMode.Once;
			cam.GetComponent<Animation>().clip = cam.GetComponent<Animation>().GetClip(performAction.name);
			cam.GetComponent<Animation>().Play();
			if( !skipping )
				yield return StartCoroutine(WaitTimeOrSkip(Mathf.Max(cam.GetComponent<Animation>()[performAction.name].length, performAction.minDuration)));
			break;
		case ActionType.PlayCameraLoop:
			GetCameraControl();
			
			cam.GetComponent<Animation>().clip = cam.GetComponent<Animation>().GetClip(performAction.name);
			cam.GetComponent<Animation>().Play();
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.SetText:
			EnableTextGui(currCut);
			txtMgr.SetText( performAction.name, performAction.info, performAction.infoAlignRight );
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.SetOptionText:
			// A single option plays as a full nested cutscene if its conditions pass, then always
			// finishes the option loop.
			if( performAction.options.options.Length == 1 ){
				if( MeetsRequeriments(performAction.options.options[0].optionCondition, performAction.options.options[0].conditionsNeeded, performAction.options.options[0].condNeededValueMustBe) ){
					yield return StartCoroutine(SubText(performAction.options.options[0], true));
				}
				forceFinish = true;
			} else {
				int[] availableOptions = new int[0];
				// infoAlignRight limits the menu to 2 entries, otherwise 6; options beyond the
				// limit are dropped in array order.
				int maxOptions = performAction.infoAlignRight ? 2 : 6;
				for(int j=0; j<performAction.options.options.Length; j++){
					if( MeetsRequeriments(performAction.options.options[j].optionCondition, performAction.options.options[j].conditionsNeeded, performAction.options.options[j].condNeededValueMustBe) )
						if(performAction.options.options[j].switchRequisitesNTrigger == null || performAction.options.options[j].switchRequisitesNTrigger.AllReqsMet()){
							if(availableOptions.Length < maxOptions){
								Array.Resize<int>(ref availableOptions, availableOptions.Length + 1);
								availableOptions[availableOptions.Length - 1] = j;
							}
						}
				}

				// A non-empty info string adds an exit entry stored as -1.
				bool hasExitOption = !string.IsNullOrEmpty(performAction.info);
				if( hasExitOption ){
					if(availableOptions.Length < maxOptions){
						Array.Resize<int>(ref availableOptions, availableOptions.Length + 1);
						availableOptions[availableOptions.Length - 1] = -1;
					}else{
						// When the menu is full the exit entry replaces the last real option, e.g.
						// 6 qualifying options with a limit of 6 leave 5 options plus exit.
						availableOptions[availableOptions.Length - 1] = -1;
					}
				}
				
				// With no entries at all the option loop is finished without showing a menu.
				if(availableOptions.Length > 0){
					skipping = false;//We can't allow a skipping in this action
					txtMgr.SetOptions( availableOptions, performAction.options, performAction.infoAlignRight );
					if( hasExitOption){
						//We set the option correctly, it has to be the same as the availableOptions.Length, but in other case if we change something i want this to be ok
						txtMgr.SetOption(performAction.info, availableOptions.Length - 1);
					}

					do{
						yield return 0;
					}while(!txtMgr.optPressed && txtMgr.ShowingOptions);

					// A menu closed without a press and without skipping counts as choosing exit.
					bool exitByClose = !txtMgr.optPressed && !skipping;
					txtMgr.optPressed = false;
					if( ( hasExitOption && txtMgr.optionSelected == (availableOptions.Length - 1) )
					   || exitByClose){
						forceFinish = true;
					} else if(!skipping){
						lvlEnemies.ShowCursor(false);
						// The chosen menu position maps back to the option's array index through
						// availableOptions; the nested run skips setup and teardown.
						yield return StartCoroutine(SubText(performAction.options.options[availableOptions[txtMgr.optionSelected]], false));
						skipping = false;
					}
				}else{
					forceFinish = true;
				}
			}
			break;
		case ActionType.SendMessage:
			// A missing target defaults to this area's object and is stored on the action, so
			// later runs reuse it.
			if(performAction.target == null){
				performAction.target = gameObject;
			}
			SendMessageTo(performAction.target.gameObject, performAction.name);
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.HideGuiText:
			txtMgr.HideGui(currCut.hideBarsOnHideGui, performAction.hideTextHidesBGTexture);
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.PlayAnimationOnce:
			if(performAction.target == null){
				performAction.target = currCut.gameObject;
			}
			
			// A missing target defaults to the cutscene object and is stored on the action.
			performAction.target.GetComponent<Animation>()[performAction.name].wrapMode = WrapMode.Once;
			performAction.target.GetComponent<Animation>().clip = performAction.target.GetComponent<Animation>().GetClip(performAction.name);
			performAction.target.GetComponent<Animation>().Play();

			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.PlayAnimationLoop:
			if(performAction.target == null){
				performAction.target = currCut.gameObject;
			}
			performAction.target.GetComponent<Animation>().clip = performAction.target.GetComponent<Animation>().GetClip(performAction.name);
			performAction.target.GetComponent<Animation>().Play();
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.LeftModelAnim:
			camModelsActive = true;
			txtMgr.EnableModel(performAction.name, true, performAction.info);
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.RightModelAnim:
			camModelsActive = true;
			txtMgr.EnableModel(performAction.name, false, performAction.info);
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.LeftModelOff:
			txtMgr.DisableModel(performAction.name, true);
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.RightModelOff:
			txtMgr.DisableModel(performAction.name, false);
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.FadeIn:
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(FadeOrSkip(0, performAction.minDuration));
			// The final fade value is set even when the gradual fade was skipped or had no
			// duration.
			txtMgr.Fade(0);
			break;
		case ActionType.FadeOut:
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(FadeOrSkip(1, performAction.minDuration));
			txtMgr.Fade(1);
			break;
		case ActionType.HidePlayerMesh:
			lvlEnemies.HidePlayerMesh();
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.RestorePlayerMesh:
			lvlEnemies.RestorePlayerMesh();
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.ActivateGameObject:
			if(performAction.target == null){
				// A missing target is looked up by the name in info and cached on the action; if
				// nothing is found the action only waits.
				performAction.target = FindChild(currCut, performAction.info);
			}
			if(performAction.target != null)
				performAction.target.SetActive(true);
			
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.DeactivateGameObject:
			if(performAction.target == null){
				performAction.target = FindChild(currCut, performAction.info);
			}
			if(performAction.target != null)
				performAction.target.SetActive(false);
			
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.ForceFinish:
			forceFinish = true;
			break;
		case ActionType.ShowInfNSupBars:
			txtMgr.InferiorBar(true);
			txtMgr.SuperiorBar(true);
			break;
		case ActionType.HideInfNSupBars:
			txtMgr.InferiorBar(false);
			txtMgr.SuperiorBar(false);
			break;
		case ActionType.TeleportPlayerHere:
			// Copies the target's position and rotation to the player, then snaps the camera
			// behind.
			lvlEnemies.PlayerGObj.transform.position = performAction.target.transform.position;
			lvlEnemies.PlayerGObj.transform.rotation = performAction.target.transform.rotation;
			cam.BackCamOnce();
			break;
		case ActionType.ActivateAnimCondition:
			lvlEnemies.playerInfo.ActivateAnimCondition(performAction.name);
			break;
		case ActionType.ActivateAnimConditionAndWait:
			lvlEnemies.playerInfo.ActivateAnimCondition(performAction.name);

			// info names the animator state to wait for and defaults to the condition name.
			if( string.IsNullOrEmpty(performAction.info) )
				performAction.info = performAction.name;

			// Ends when the condition has been consumed, when the player enters the info state, or
			// on skip.
			while( lvlEnemies.playerInfo.IsAnimCondition(performAction.name) && !lvlEnemies.playerInfo.isInState(performAction.info)  && !skipping )
				yield return 0;
			break;
		case ActionType.MovePlayerHere:
			lvlEnemies.playerInfo.SetMovingPos (performAction.target.transform.position);
			// Waits until the player finishes walking to the target, or on skip.
			while( lvlEnemies.playerInfo.PlayerWalkingToPos() && !skipping )
				yield return 0;
			break;
		case ActionType.LookHere:
			// Keeps only the yaw of the look direction so the player stays upright.
			Quaternion lookRotation = Quaternion.LookRotation(performAction.target.transform.position - lvlEnemies.PlayerGObj.transform.position);
			lookRotation.eulerAngles = new Vector3(0,lookRotation.eulerAngles.y,0);
			lvlEnemies.PlayerGObj.transform.rotation = lookRotation;
			break;
		case ActionType.SetRandomOption:
			if( performAction.options.options.Length == 1 ){
				if( MeetsRequeriments(performAction.options.options[0].optionCondition, performAction.options.options[0].conditionsNeeded, performAction.options.options[0].condNeededValueMustBe) ){
					yield return StartCoroutine(SubText(performAction.options.options[0], true));
				}
				forceFinish = true;
			} else {
				// Unlike SetOptionText, options here are filtered only by conditions, not by
				// switch requirements, and no count limit applies.
				int[] availableOptions = new int[0];
				for(int j=0; j<performAction.options.options.Length; j++){
					if( MeetsRequeriments(performAction.options.options[j].optionCondition, performAction.options.options[j].conditionsNeeded, performAction.options.options[j].condNeededValueMustBe) ){
						Array.Resize<int>(ref availableOptions, availableOptions.Length + 1);
						availableOptions[availableOptions.Length - 1] = j;
					}
				}
				if(availableOptions.Length > 0){
					// Picks one qualifying option at random and runs it without setup or teardown.
					yield return StartCoroutine(SubText(performAction.options.options[availableOptions[UnityEngine.Random.Range(0, availableOptions.Length)]], false));
				}else{
					forceFinish = true;
				}
			}
			break;
		case ActionType.HideEnemiesMesh:
			lvlEnemies.HideMeshEnemies();
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.ShowEnemiesMesh:
			lvlEnemies.RestoreMeshEnemies();
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.ArtisticFadeIn:
			// Use minDuration if provided, otherwise use default fade duration
			float fadeInDuration = performAction.minDuration > 0 ? performAction.minDuration : 0.5f;
			// Uses 0.5 s when minDuration is not positive.
			yield return StartCoroutine( lvlEnemies.ArtisticFade(-fadeInDuration, 0, false) );
			break;
		case ActionType.ArtisticFadeOut:
			// Use minDuration if provided, otherwise use default fade duration
			float fadeOutDuration = performAction.minDuration > 0 ? performAction.minDuration : 0.5f;
			yield return StartCoroutine( lvlEnemies.ArtisticFade(fadeOutDuration, 0, false) );
			break;
		case ActionType.BlockSkip:
			skipping = false;
			// Changes the flag on the main cutscene, the one Update checks for skip input.
			cutscene.canSkipSequence = false;
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.AllowSkip:
			cutscene.canSkipSequence = true;
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.InstantiateGob:
			Instantiate(performAction.target, transform.position, transform.rotation);
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.SetMusic:
			// Loads the clip from the Music resources folder; infoOneTimeOption makes the track
			// play once instead of looping.
			AudioClip newMusic = (AudioClip)Resources.Load("Music/" + performAction.name);
			MusicHandler mh = MusicHandler.GetMusicHandler();
			mh.loopMusic = !performAction.infoOneTimeOption;
			mh.SetMusic(newMusic, 0.3f);
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.SetBattleMusic:
			MusicHandler.GetMusicHandler().SetBattleTheme();
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		case ActionType.SetMainMusic:
			MusicHandler.GetMusicHandler().SetMainTheme();
			if( !skipping && performAction.minDuration > 0 )
				yield return StartCoroutine(WaitTimeOrSkip(performAction.minDuration));
			break;
		}
		
		// Waits for an attack or jump press while the game is not paused, or for a skip.
		if( performAction.needsInputToContinue ){
			txtMgr.ShowPressText(true);
			while( (!InputToContinue() || lvlEnemies.IsPaused) && !skipping )
				yield return 0;
			txtMgr.ShowPressText(false);
		}
		
		if( performAction.action == ActionType.SetText || performAction.action == ActionType.SetOptionText ){
			if( performAction.hidesTextAfter )
				txtMgr.HideGui(false, performAction.hideTextHidesBGTexture);
		}
		
		// While skipping, the sound fades without being waited on and is stopped even if another
		// clip starts; with soundOnlyInAction the action waits for the fade and leaves a newer
		// clip playing.
		if( audio.isPlaying ){
			if(performAction.soundOnlyInAction || skipping){
				if(skipping){
					StartCoroutine(FadeOutSound(false));
				}else{
					yield return StartCoroutine(FadeOutSound(true));
				}
			}
		}
	}
	
	/// <summary>
	/// Same effects as PerformAction with no waits, used for skipped and instant actions and by
	/// ForceStop. A playing sound is always faded out at the end, so an instant action's sound
	/// lasts about 0.35 s unless another clip replaces it.
	/// </summary>
	void InstantAction(CutsceneAction performAction, CutscenePlayer currCut){
		if( performAction.playSound != null ){
			desiredVolume = performAction.soundIsVoice ? GameConfig.Instance.VoiceVolume : GameConfig.Instance.SfxVolume;
			audio.clip = performAction.playSound;
			audio.loop = false;
			audio.Play();
		}
		
		switch ( performAction.action ){
		case ActionType.PlayCameraOnce:
			GetCameraControl();
			
			cam.GetComponent<Animation>()[performAction.name].wrapMode = WrapMode.Once;
			cam.GetComponent<Animation>().clip = cam.GetComponent<Animation>().GetClip(performAction.name);
			cam.GetComponent<Animation>().Play();
			break;
		case ActionType.PlayCameraLoop:
			GetCameraControl();
			
			cam.GetComponent<Animation>().clip = cam.GetComponent<Animation>().GetClip(performAction.name);
			cam.GetComponent<Animation>().Play();
			break;
		case ActionType.SetText:
			EnableTextGui(currCut);
			txtMgr.SetText( performAction.name, performAction.info, performAction.infoAlignRight );
			break;
		case ActionType.SetOptionText:
			// Option and random-option actions need a player choice or nested run, so here they
			// only log an error.
			Debug.LogError("SetOptionText no puede ser una accion instantanea");
			break;
		case ActionType.SendMessage:
			if(performAction.target == null){
				performAction.target = gameObject;
			}
			SendMessageTo(performAction.target.gameObject, performAction.name);
			break;
		case ActionType.HideGuiText:
			txtMgr.HideGui(currCut.hideBarsOnHideGui, performAction.hideTextHidesBGTexture);
			break;
		case ActionType.PlayAnimationOnce:
			if(performAction.target == null){
				performAction.target = currCut.gameObject;
			}
			
			performAction.target.GetComponent<Animation>()[performAction.name].wrapMode = WrapMode.Once;
			performAction.target.GetComponent<Animation>().clip = performAction.target.GetComponent<Animation>().GetClip(performAction.name);
			performAction.target.GetComponent<Animation>().Play();

			break;
		case ActionType.PlayAnimationLoop:
			if(performAction.target == null){
				performAction.target = currCut.gameObject;
			}
			performAction.target.GetComponent<Animation>().clip = performAction.target.GetComponent<Animation>().GetClip(performAction.name);
			performAction.target.GetComponent<Animation>().Play();
			break;
		case ActionType.LeftModelAnim:
			txtMgr.EnableModel(performAction.name, true, performAction.info);
			break;
		case ActionType.RightModelAnim:
			txtMgr.EnableModel(performAction.name, false, performAction.info);
			break;
		case ActionType.LeftModelOff:
			txtMgr.DisableModel(performAction.name, true);
			break;
		case ActionType.RightModelOff:
			txtMgr.DisableModel(performAction.name, false);
			break;
		case ActionType.FadeIn:
			txtMgr.Fade(0);
			break;
		case ActionType.FadeOut:
			txtMgr.Fade(1);
			break;
		case ActionType.HidePlayerMesh:
			lvlEnemies.HidePlayerMesh();
			break;
		case ActionType.RestorePlayerMesh:
			lvlEnemies.RestorePlayerMesh();
			break;
		case ActionType.ActivateGameObject:
			if(performAction.target == null){
				performAction.target = FindChild(currCut, performAction.info);
			}
			if(performAction.target != null)
				performAction.target.SetActive(true);
			break;
		case ActionType.DeactivateGameObject:
			if(performAction.target == null){
				performAction.target = FindChild(currCut, performAction.info);
			}
			if(performAction.target != null)
				performAction.target.SetActive(false);
			break;
		case ActionType.ForceFinish:
			forceFinish = true;
			break;
		case ActionType.ShowInfNSupBars:
			txtMgr.InferiorBar(true);
			txtMgr.SuperiorBar(true);
			break;
		case ActionType.HideInfNSupBars:
			txtMgr.InferiorBar(false);
			txtMgr.SuperiorBar(false);
			break;
		case ActionType.TeleportPlayerHere:
			lvlEnemies.PlayerGObj.transform.position = performAction.target.transform.position;
			lvlEnemies.PlayerGObj.transform.rotation = performAction.target.transform.rotation;
			cam.BackCamOnce();
			break;
		case ActionType.ActivateAnimCondition:
			lvlEnemies.playerInfo.ActivateAnimCondition(performAction.name);
			break;
		case ActionType.ActivateAnimConditionAndWait:
			lvlEnemies.playerInfo.ActivateAnimCondition(performAction.name);
			break;
		case ActionType.MovePlayerHere:
			Debug.LogError("MovePlayerHere no puede ser una accion instantanea");
			break;
		case ActionType.LookHere:
			Quaternion lookRotation = Quaternion.LookRotation(performAction.target.transform.position - lvlEnemies.PlayerGObj.transform.position);
			lookRotation.eulerAngles = new Vector3(0,lookRotation.eulerAngles.y,0);
			lvlEnemies.PlayerGObj.transform.rotation = lookRotation;
			break;
		case ActionType.SetRandomOption:
			Debug.LogError("SetRandomOption no puede ser una accion instantanea");
			break;
		case ActionType.HideEnemiesMesh:
			lvlEnemies.HideMeshEnemies();
			break;
		case ActionType.ShowEnemiesMesh:
			lvlEnemies.RestoreMeshEnemies();
			break;
		case ActionType.BlockSkip:
			skipping = false;
			currCut.canSkipSequence = false;
			break;
		case ActionType.AllowSkip:
			currCut.canSkipSequence = true;
			break;
		case ActionType.InstantiateGob:
			Instantiate(performAction.target, transform.position, transform.rotation);
			break;
		case ActionType.SetMusic:
			AudioClip newMusic = (AudioClip)Resources.Load("Music/" + performAction.name);
			MusicHandler mh = MusicHandler.GetMusicHandler();
			mh.loopMusic = !performAction.infoOneTimeOption;
			mh.SetMusic(newMusic, 0.3f);
			break;
		case ActionType.SetBattleMusic:
			MusicHandler.GetMusicHandler().SetBattleTheme();
			break;
		case ActionType.SetMainMusic:
			MusicHandler.GetMusicHandler().SetMainTheme();
			break;
		}
		
		if( performAction.action == ActionType.SetText || performAction.action == ActionType.SetOptionText ){
			if( performAction.hidesTextAfter )
				txtMgr.HideGui(false, performAction.hideTextHidesBGTexture);
		}
		
		// Fades any playing sound, including the one just started above.
		if(audio.isPlaying){
			StartCoroutine(FadeOutSound(true));
		}
		
	}
	
	/// <summary>
	/// Either the attack or the jump key pressed this frame counts as continue.
	/// </summary>
	public bool InputToContinue(){
		return lvlEnemies.GetKey("attack", PressStyle.DOWN, true) || lvlEnemies.GetKey("jump", PressStyle.DOWN, true);
	}
	
	/// <summary>
	/// Shows the dialog GUI only when it is hidden, keeping the backgrounds chosen by the first
	/// cutscene that opened it.
	/// </summary>
	public void EnableTextGui (CutscenePlayer currCut)
	{
		if(!txtMgr.ShowingGui){
			txtMgr.ShowGui( currCut.showBlackBackground, currCut.showTalkBackground );
		}
	}
	
	/// <summary>
	/// The text manager flag makes camera control be taken once per run; it uses the main
	/// cutscene's audio listener setting even when called for a nested cutscene.
	/// </summary>
	private void GetCameraControl(){
		if(!txtMgr.ControllingCam){
			txtMgr.ControllingCam = true;
			cam.GetCameraControl(cutscene.camGetsAudioListener);
		}
	}
	
	/// <summary>
	/// Entry point for the Message trigger mode.
	/// </summary>
	public void ActivateCutscene(){
		CheckCutsceneTrigger( TriggerMode.Message );
	}
	
	/// <summary>
	/// Any damage received starts a Hit-mode cutscene; the damage details are not used.
	/// </summary>
	void ApplyDamage( DamageInfo dmInfo ){
		CheckCutsceneTrigger( TriggerMode.Hit );
	}
	
	void OnTriggerEnter(Collider other){
		// Entering is ignored while this component is disabled, but leaving is handled even then.
		if( CorrectTag (other.gameObject) && enabled == true ){
			ForceEnter();
		}
	}
	
	public void ForceEnter(){
		// isInside keeps repeated enter calls from triggering twice.
		if(!isInside){
			isInside = true;
			CheckCutsceneTrigger( TriggerMode.TriggerEnter );
		}
	}
	
	void OnTriggerExit(Collider other){
		// Only the two player characters count.
		if( CorrectTag (other.gameObject) ){
			ForceExit();
		}
	}
	
	public void ForceExit(){
		if(isInside){
			isInside = false;
			StopUse(true);
		}
	}
	
	/// <summary>
	/// Enable-mode cutscenes run each time the component is enabled.
	/// </summary>
	void OnEnable(){
		CheckCutsceneTrigger( TriggerMode.Enable );
	}
	
	// Update is called once per frame
	void Update ()
	{
		// In Use mode, the prompt and the use key are only handled outside menus, while the player
		// is inside and the area is usable.
		if( !lvlEnemies.isMenu ){
			// Usable means any push object is reachable, the player is grounded, cutscenes are
			// allowed, no blocking wave is active and the game is not paused.
			bool canPlay = (pushObject == null || pushObject.ReachablePush()) && lvlEnemies.playerInfo.getJumpState() == JumpState.Grounded
				&& canPlayCutscene && !inWave() && !lvlEnemies.IsPaused;
			
			if( isInside && triggerMode == TriggerMode.Use ){
				if( canPlay && playingCutscene == 0 ){
					txtMgr.TransformationAllowed(gameObject, true);
					// The prompt is shown once per stay and only after the retrigger delay has
					// passed.
					if( !showingInteractText && canShowText && (Time.time >= (lastTriggerAt + timeToShowInteractAgain)) ){
						showingInteractText = true;
						StartUse();
					}
				}
				
				// The use key must be pressed while grounded, facing the target and usable, with
				// no run active.
				if( KeyPressed() && lvlEnemies.playerInfo.getJumpState() == JumpState.Grounded &&
					FacingTarget() && canPlay && playingCutscene == 0 ){
					
					// UsingItem stays true while the key is held on a push, so holding it does not
					// restart use each frame.
					if( !UsingItem ){
						if( rotatesToTargetOnUse && target != null ){
							lvlEnemies.playerInfo.LookAt(target);
						}
						
						if(pushObject != null){
							lvlEnemies.playerInfo.StartPush ( pushObject );
						}else if(cutscene != null || posibleCutscenes.Length > 0){
							CheckCutsceneTrigger( TriggerMode.Use );
						}
						UsingItem = true;
					}
				} else {
					// Any frame without a valid press stops an active push; the prompt flag is
					// cleared so it can show again once the area is usable.
					StopUse(false);
					if( !canPlay || playingCutscene > 0 ){
						if( showingInteractText ){
							showingInteractText = false;
						}
					}
				}
			}
		}
		
		// Skip input and voice volume are only handled after InitParams1 has run.
		if( playingCutscene > 1 ){
			// Skipped while FadeOutSound runs so the fade is not overwritten.
			if( desiredVolume >= 0 && desiredVolume != audio.volume && !fadingOutAudio ){
				audio.volume = desiredVolume;
			}
			
			// Escape, pad start, or pad cancel when the cutscene allows it requests a skip, except
			// while the option animation is playing.
			if( cutscene.canSkipSequence && (Input.GetKeyDown(KeyCode.Escape) || 
			                                 InputManager.PadStartPressed() || 
			                                 (InputManager.CancelPadPressed() && cutscene.canSkipWithPadCancel)) ){
				if(!txtMgr.PlayingOptionAnim){
					txtMgr.ForceHideSkip();
					skipping = true;
				}
			}
		}
	}
	
	/// <summary>
	/// Blocks the prompt until AllowInteractText is called.
	/// </summary>
	public void HideInteractText(){
		canShowText = false;
		txtMgr.HideInteractText(true);
	}
	
	public void AllowInteractText(){
		canShowText = true;
		txtMgr.HideInteractText(false);
	}
	
	/// <summary>
	/// Always returns true, so facing never blocks use.
	/// </summary>
	bool FacingTarget(){
		return true;
	}
	
	/// <summary>
	/// A forced stop also clears the prompt; a push in progress is always ended.
	/// </summary>
	void StopUse(bool forcedByExit){
		if( forcedByExit ){
			showingInteractText = false;

			txtMgr.RestorePlayerTransformation();
			txtMgr.InteractButton(this.gameObject, interactTextId, false);
		}
		
		// Ends a push only if the player is currently moving this object.
		if( pushObject != null && lvlEnemies.PlayerGObj != null && lvlEnemies.playerInfo.IsMovingObject(pushObject) ){
			lvlEnemies.playerInfo.StopPush ( pushObject );
			UsingItem = false;
		}
	}
	
	/// <summary>
	/// Only Use-mode areas show the interact button.
	/// </summary>
	void StartUse(){
		if(triggerMode == TriggerMode.Use){
			txtMgr.TransformationAllowed(gameObject, true);
			txtMgr.InteractButton(this.gameObject, interactTextId, true);
		}
	}
	
	/// <summary>
	/// Disabling the component clears the prompt and ends any push.
	/// </summary>
	void OnDisable(){
		StopUse(true);
	}
	
	/// <summary>
	/// While in use the key must stay held; otherwise a new press is needed.
	/// </summary>
	bool KeyPressed(){
		if(UsingItem){
			return lvlEnemies.IsKey ( "transformation" );
		} else {
			return lvlEnemies.GetKey( "transformation", PressStyle.DOWN );
		}
	}
	
	/// <summary>
	/// Matches either player character object, not a tag.
	/// </summary>
	bool CorrectTag(GameObject son){
		return ( son == lvlEnemies.GetErgo() || son == lvlEnemies.GetBearer() );
	}
	
	/// <summary>
	/// Reads true during any run so Update and pushing treat a cutscene as use; the setter only
	/// changes the item flag.
	/// </summary>
	public bool UsingItem{
		get{return playingCutscene > 0 || usingItem;}
		set{usingItem = value;}
	}
	
	bool fadingOutAudio = false;
	/// <summary>
	/// Fades the source to silence over 0.35 s, then stops it. With stopWithNewAudio, a clip change
	/// during the fade ends it and leaves the new clip playing.
	/// </summary>
	IEnumerator FadeOutSound(bool stopWithNewAudio)
	{
		float startVolume = audio.volume;
		float startTime = Time.time;
		AudioClip playingClip = audio.clip;
		
		fadingOutAudio = true;
		float audioVolume = audio.volume;
		while( audioVolume > 0 && (!stopWithNewAudio || playingClip == audio.clip) ){
			// Example: starting at volume 0.8, after 0.175 s the volume is 0.4, and at 0.35 s it
			// reaches 0, ending the loop.
			audioVolume = Mathf.Lerp(startVolume, 0, Mathf.Min(1, (Time.time - startTime) / 0.35f ));
			audio.volume = audioVolume;
			yield return 0;
		}
		
		// The source is only stopped if it still plays the faded clip or clip changes are ignored.
		if( !stopWithNewAudio || playingClip == audio.clip )
			audio.Stop();

		fadingOutAudio = false;
	}
	
	/// <summary>
	/// Returns after the time passes or as soon as skipping is set; a zero or negative time returns
	/// on the first check.
	/// </summary>
	IEnumerator WaitTimeOrSkip(float time){
		float finishTime = Time.time + time;
		while( Time.time < finishTime && !skipping )
			yield return 0;
	}
	
	/// <summary>
	/// A fadeInOut of 1 fades from 0 to 1 and 0 fades from 1 to 0, over time seconds.
	/// </summary>
	IEnumerator FadeOrSkip(float fadeInOut, float time){
		float initTime = Time.time;
		
		// Example: fadeInOut 1 and time 2 give a value of 0.5 after 1 s.
		float initialFade = fadeInOut > 0 ? 0 : 1;
		float endFade = fadeInOut;
		while( Time.time < initTime + time && !skipping ){
			txtMgr.Fade(Mathf.Lerp(initialFade, endFade, (Time.time - initTime)/time));
			yield return 0;
		}
	}
	
	/// <summary>
	/// Marks every action of the main cutscene with this name as triggered, releasing their
	/// waitForEventTrigger waits.
	/// </summary>
	public void TriggerEvent(string eventName){
		foreach(CutsceneAction action in cutscene.actions){
			if(action.name == eventName){
				action.Trigger();
			}
		}
	}
	
	/// <summary>
	/// The target is activated before the message is sent, so sending a message also turns an
	/// inactive object on.
	/// </summary>
	private void SendMessageTo(GameObject target, string message){
		if( !target.activeSelf ){
			target.SetActive(true);
		}
		target.SendMessage(message);
	}
	
	/// <summary>
	/// Starts the retrigger delay that Update checks before showing the prompt again.
	/// </summary>
	public void MarkTriggeredTime(){
		lastTriggerAt = Time.time;
	}
	
	/// <summary>
	/// Fades out whatever is playing, even if another clip starts during the fade.
	/// </summary>
	public void StopAudio(){
		StartCoroutine(FadeOutSound(false));
	}
	
	/// <summary>
	/// Message handler that stops every trigger mode from starting a cutscene.
	/// </summary>
	void BlockCutscene(){
		canPlayCutscene = false;
	}
	
	/// <summary>
	/// Message handler that lets triggers start cutscenes again.
	/// </summary>
	void AllowCutscene(){
		canPlayCutscene = true;
	}
	
	/// <summary>
	/// Looks for a direct child of the given cutscene by name, last to first, then falls back to
	/// the whole hierarchy of the main cutscene; returns null for a null cutscene or empty name.
	/// </summary>
	GameObject FindChild(CutscenePlayer cut, string childName){
		if( cut == null || string.IsNullOrEmpty(childName) )
			return null;
		
		//Search on the cutscene
		Transform t = cut.transform;
		for (int i=t.childCount - 1; i>=0 ; i--) {
			Transform child = t.GetChild(i);
			if( child.name == childName ){
				return child.gameObject;
			}
		}
		
		//If we don't find it there search on the whole main cutscene
		Transform[] transforms = cutscene.transform.GetComponentsInChildren<Transform>(true);//We take the inactive ones too
		// The fallback searches the main cutscene, not the one passed in, so nested cutscenes can
		// address the main cutscene's objects.
		foreach(Transform child in transforms){
			if( child.name == childName ){
				return child.gameObject;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Message handler that makes the next DestroyCut remove this area.
	/// </summary>
	void DestroyAtEnd(){
		forceDestroy = true;
	}
	
	/// <summary>
	/// Message handler that deactivates the whole object, which also runs OnDisable.
	/// </summary>
	void TurnOffGob(){
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Has the same effect as the skip keys, without their canSkipSequence and option-animation
	/// checks.
	/// </summary>
	public void Skip(){
		skipping = true;
	}
}
