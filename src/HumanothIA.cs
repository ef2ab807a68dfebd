using UnityEngine;
using System.Collections;
using System;

/// <summary>
/// Enemy AI whose behaviour tree stores plain integers; DoAction and CheckCondition cast them to
/// the private enums below and turn them into animator conditions, movement directions and distance
/// or health checks.
/// </summary>
public class HumanothIA : IA
{
	/// <summary>
	/// The member order fixes the integer stored in each IANode.iAction and saved by ParseNode, so
	/// reordering or inserting members changes what existing trees do.
	/// </summary>
	private enum ActionTypes
	{
		Idle,
		Acercarse,
		Alejarse,
		TailAttack,
		Carga,
		FocusAttack,
		DiveKick,
		Omnislash,
		Rotar,
		RotarInv,
		JumpBack,
		LevitateAcercarse,
		LevitateAlejarse
	};
	/// <summary>
	/// The order fixes each node's iCondition, and _IsCommand also matches these member names as
	/// text.
	/// </summary>
	private enum ConditionTypes
	{
		Distancia0,
		Distancia1,
		Distancia2,
		Distancia3,
		EnemyClose,
		Vida25Percent,
		Vida50Percent,
		PlayerHardHurt,
		Grounded,
		EnemyInDist0,
		EnemyInDist1,
		EnemyInDist2,
		EnemyInDist3
	};
	
	public LayerMask teleportRaycastLayer;
	protected int remainingSlashes;
	/// <summary>
	/// Set by DoAction before the shared "teleport" trigger; CheckTpStyle reads them to pick the
	/// follow-up attack.
	/// </summary>
	protected bool claw, dive;
	public int omniSlashAttacks = 3;
	public float clawWaitTime = 1.0f, diveWaitTime = 1.0f;
	public float tpCircleDist = 4;
	
	public override bool DoAction(int iAction)
	{
		fSleepTime = 0;

		// By precedence this is (not idle and not walk and not walktype2) or bInAction, so an
		// action starts only from those three states and never while a hurt or other action is
		// running.
		if (!animController.isInState("Base Layer.idle") && !animController.isInState("Base Layer.walk") && !animController.isInState("Base Layer.walktype2") || bInAction)
				return false;

		// Towards is the default; the two retreat cases override it with Against.
		animController.SetMovementDirection(Movement.Towards);

		switch((ActionTypes) iAction)
		{
			case ActionTypes.Idle:
				StopMovement();
				fDirection = 0;
				return true;
			
			case ActionTypes.TailAttack:
				ActivateAnimCondition("tail");
				fDirection = 0;
				fZDirection = 0;
				return true;
			
			case ActionTypes.Acercarse:
				animController.SetConditionState("walk", true);
				animController.SetConditionState("levitate", false);
				fSleepTime = 1;
				return true;

			case ActionTypes.Alejarse:
				animController.SetConditionState("walk", true);
				animController.SetConditionState("levitate", false);
				UpdateDirections(Movement.Against);
				SetDirection(Movement.Against);
				fSleepTime = 1;
				return true;

			case ActionTypes.LevitateAcercarse:
				animController.SetConditionState("walk", false);
				animController.SetConditionState("levitate", true);
				fSleepTime = 1;
				return true;

			case ActionTypes.LevitateAlejarse:
				animController.SetConditionState("walk", false);
				animController.SetConditionState("levitate", true);
				UpdateDirections(Movement.Against);
				SetDirection(Movement.Against);
				fSleepTime = 1;
				return true;

			case ActionTypes.Rotar:
				ActivateAnimCondition("movlateral");
				fSleepTime = 1;
				return true;
			
			case ActionTypes.RotarInv:
				ActivateAnimCondition("movlateralmirror");
				fSleepTime = 1;
				return true;
			
			case ActionTypes.Carga:
				animController.ActivateAnimCondition("bash");
				return true;

			case ActionTypes.JumpBack:
				ActivateAnimCondition("jumpback");
				return true;

			// DiveKick and Omnislash play the same teleport animation and differ only in these
			// flags and, for Omnislash, the slash counter.
			case ActionTypes.DiveKick:
				claw = false;
				dive = true;
				ActivateAnimCondition("teleport");
				return true;

			case ActionTypes.FocusAttack:
				ActivateAnimCondition("focus");
				return true;

			case ActionTypes.Omnislash:
				dive = false;
				claw = true;
				// Reset on every Omnislash, so the counter never carries over from an earlier one.
				remainingSlashes = omniSlashAttacks;
				ActivateAnimCondition("teleport");
				return true;
			default:
				return false;
		}
	}

	public override bool CheckCondition(int iCondition)
	{
		// While an action runs every condition is false, Grounded included, so tree branches gated
		// by conditions cannot fire.
		if (bInAction)
			return false;

		switch((ConditionTypes) iCondition)
		{
			case ConditionTypes.Distancia0:
				// Strict comparison: with distances[0] = 2, a player exactly 2 units away fails
				// Distancia0.
				return Distance2Player() < distances[0]; 

			case ConditionTypes.Distancia1:
				return Distance2Player() < distances[1]; 

			case ConditionTypes.Distancia2:
				return Distance2Player() < distances[2]; 

			case ConditionTypes.Distancia3:
				return Distance2Player() < distances[3];
					
			case ConditionTypes.Vida25Percent:
				// Health exactly at 0.25 fails this check.
				return enemyAttributes.Clamped01Health < .25f;

			case ConditionTypes.Vida50Percent:
				return enemyAttributes.Clamped01Health < .5f;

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
					
			default:
				return false;
		}
	}

	/// <summary>
	/// Exact, case-sensitive match against the ConditionTypes names, e.g. "Grounded" runs
	/// CheckCondition(8); unknown names give false.
	/// </summary>
	protected override bool _IsCommand(string sCommand, bool useOnPressAndRelease)
	{
		foreach(ConditionTypes condition in (ConditionTypes[])Enum.GetValues(typeof(ConditionTypes)))
		{
			if (condition.ToString() == sCommand)
				return CheckCondition((int)condition);
		}

		return false;
	}

	public override void StopMovement()
	{
		animController.SetConditionState("walk", false);
		animController.SetConditionState("levitate", false);
	}

	public override void Start()
	{
		// Nothing is set up while the "Loading" scene is active.
		if (Application.loadedLevelName == "Loading")
			return;

		base.Start();

		SpawnEffect();
		bInAction = false;
		SetInvulnerable(true);
		CollideWithEnemies = false;

		// Started by name, which Unity requires if it is later stopped with a string.
		StartCoroutine("Aparece");
	}
	
	/// <summary>
	/// Re-fires "spawn" each frame until the animator leaves idle, then waits for it to return to
	/// idle plus one frame, so the AI loop begins only after the spawn animation ends.
	/// </summary>
	public IEnumerator Aparece()
	{
		while (true)
		{
			ActivateAnimCondition("spawn");
			yield return 0;
			if (!animController.isInState("Base Layer.idle"))
				break;
		}

		while(!animController.isInState("Base Layer.idle"))
			yield return 0;

		yield return null;

		StartIALoop();
	}
	
	protected override void StartDead()
	{
		base.StartDead();
		trailoff();
		bInAction = true;
		CanControl = false;

		// Stopping by name only affects coroutines started with that string; the hard-hurt path
		// then handles the death sequence.
		StopCoroutine("Action_LauncherHurt");
		StopCoroutine("Action_HarAirHurt");

		StartCoroutine(Action_HardHurt());
	}

	protected override void HardHurt()
	{
		// Blocks DoAction and CheckCondition until Action_HardHurt clears the flag.
		bInAction = true;
		if (!animController.IsGrounded)
			animController.SpeedUpGravity();
		StartCoroutine(Action_HardHurt());
	}
	
	protected override void MinorHurt()
	{
		if (animController.IsGrounded)
			ForceAnimCondition("minorhurt");
		else
			animController.SlowGravity();
	}
	
	protected override void LauncherHurt()
	{
		ForceAnimCondition("launcherhurt", "launchstart");
	}
	
	public IEnumerator Action_HardHurt()
	{
		CollideWithEnemies = false;
		ForceAnimCondition("hardhurt");
		
		while(!animController.isInState("Base Layer.hardhurt"))
			yield return 0;

		// A dead enemy waits deathEffectWait, plays its effect and starts dropping souls while the
		// hardhurt animation is still playing.
		if (enemyAttributes.IsDead)
		{
			yield return new WaitForSeconds(deathEffectWait);
			UseDeathEffect();
			StartCoroutine(DropSoulsNDie());
		}
		
		while(animController.isInState("Base Layer.hardhurt"))
			yield return 0; 
		
		// Only a survivor regains actions and enemy collisions; a dead one stays locked.
		if (!enemyAttributes.IsDead)
		{
			bInAction = false;
			CollideWithEnemies = true;
		}
	}

	public override IEnumerator OnDeath()
	{
		yield return 0;
		CollideWithEnemies = false;
		// Untagging happens before the removal wait, so tag lookups stop finding it right away.
		tag = "Untagged";
		
		foreach(GameObject trail in trailGob)
			trail.SendMessage("DestroyThis", SendMessageOptions.DontRequireReceiver);

		yield return new WaitForSeconds(afterEffectDeathIn);
		lvlEnemies.RemoveEnemy(gameObject);
	}
	
	private void DiveUsed() {
		dive = false;
		// Lands 7 units straight above the target's position.
		TeleportTo(target.transform.position + new Vector3(0,7,0));
	}

	private void ClawUsed() {
		claw = false;
		remainingSlashes--;
		// Each component is in [-1, 1] and the vector is not normalized, e.g. (0.5, 0, -1) with
		// tpCircleDist 4 places the destination at target + (2, 0, -4).
		Vector3 direction = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0, UnityEngine.Random.Range(-1.0f, 1.0f));
		RaycastHit rayHit = new RaycastHit();
		Vector3 tpDestination = target.transform.position + direction * tpCircleDist;
		
		// A hit on teleportRaycastLayer pulls the destination back to the hit point, keeping the
		// height computed from the target.
		if (Physics.Raycast(target.transform.position, direction, out rayHit, tpCircleDist, teleportRaycastLayer))
		{
			float previousYCoords = tpDestination.y;
			tpDestination = rayHit.point;
			tpDestination.y = previousYCoords;
		}
		
		TeleportTo(tpDestination);
		animController.FaceTarget(Movement.Towards, false);
	}

	private void CheckNextSlashAction() {
		// With omniSlashAttacks = 3, ClawUsed counts 2, 1, 0; at 0 this fires "spawn" instead of
		// another "claw".
		StartCoroutine(ActivateConditionAfterSeconds(remainingSlashes > 0 ? "claw" : "spawn", clawWaitTime));
	}

	protected override void OnHit () {
		base.OnHit();
		tpPlace = TeleportPlace.None;
	}
	
	private void CheckTpStyle() {
		// Claw wins if both flags are set; with neither set nothing is triggered.
		if (claw) StartCoroutine(ActivateConditionAfterSeconds("claw", clawWaitTime));
		else if (dive) StartCoroutine(ActivateConditionAfterSeconds("dive", diveWaitTime));
	}

	private IEnumerator ActivateConditionAfterSeconds(string condition, float waitTime) {
		yield return new WaitForSeconds(waitTime);
		ActivateAnimCondition(condition);
	}
}

/// <summary>
/// Plain link: forwards the child node's result unchanged.
/// </summary>
public class IALink
{
	public IANode node;

	public IALink(IANode myNode)
	{
		node=myNode;
	}

	public virtual bool EvaluateLink(IA tree)
	{
		return node.EvaluateNode(tree);
	}

	public virtual void ParseLink(System.IO.StreamWriter sw)
	{
		// "$" on its own line marks a plain link for IANode.ParseNode when reading.
		sw.WriteLine("$");
		node.ParseNode(sw);
	}
	
	/// <summary>
	/// Reading is done entirely by IANode.ParseNode.
	/// </summary>
	public virtual void ParseLink(System.IO.StreamReader sr)
	{

	}  
}

public class IARandomLink : IALink
{
	public int iRandomGate;

	public IARandomLink(IANode myNode, int iRandomGate) : base(myNode)
	{
		this.iRandomGate = iRandomGate;
	}

	public override bool EvaluateLink(IA tree)
	{
		// Gates accumulate across siblings in tree.LinkRandomExplored against a roll of 0–98; with
		// roll 50 and gates 30 then 40, the first is skipped (30 ≤ 50) and the second runs (70 >
		// 50).
		if ((tree.LinkRandomExplored += iRandomGate) <= tree.LinkRandomNumber)
			return false;

		// Once the gate opens the link counts as taken whatever the child returns, which ends the
		// sibling scan.
		node.EvaluateNode(tree);
		return true;
	}

	public override void ParseLink(System.IO.StreamWriter sw)
	{
		sw.Write("%");
		sw.WriteLine("" + iRandomGate);
		node.ParseNode(sw);
	}

	public override void ParseLink(System.IO.StreamReader sr)
	{

	}  
}


/// <summary>
/// iCondition and iAction drive evaluation and saving; sCondition and sAction are only stored.
/// </summary>
[Serializable]
public class IANode
{
	public IALink[] childs;

	public Vector3 nodeCoords = Vector3.zero;
	public string sCondition, sAction;
	/// <summary>
	/// -1 condition means always pass; -1 action falls to DoAction's default case.
	/// </summary>
	public int iCondition=-1, iAction=-1;
	public bool showChilds = true;
 
	public IANode(string sCondition, string sAction)
	{
		this.sCondition = sCondition;
		this.sAction = sAction;
	}

	/// <summary>
	/// Structural equality over condition, action and children in order, recursively; link type,
	/// random gates, coordinates and strings are ignored.
	/// </summary>
	public bool CompareTo(IANode other)
	{
		if (iCondition != other.iCondition || iAction != other.iAction)
			return false;

		if (childs != null)
		{
			if (other.childs == null)
				return false;

			if (childs.Length != other.childs.Length)
				return false;

			for(int iChild=0; iChild<childs.Length; iChild++)
				if (!childs[iChild].node.CompareTo(other.childs[iChild].node))
					return false;
		}
		else if (other.childs != null)
			return false;

		return true;
	}

	public void changeShow()
	{    
		showChilds=!showChilds;
	}

	public bool EvaluateNode(IA tree)
	{
		// Every node evaluation, nested ones included, resets the shared random accumulator and
		// rerolls, so random gates only accumulate across links that skip without evaluating.
		tree.LinkRandomExplored = 0;
		tree.LinkRandomNumber = UnityEngine.Random.Range(0, 99);

		// CheckCondition(-1) is still called first; HumanothIA answers false for it, so the -1
		// test decides.
		bool finalResult = tree.CheckCondition(iCondition) || iCondition == -1;

		if (finalResult)
		{
			// The action's result is ignored; children are tried in order and the first link
			// returning true stops the scan.
			tree.DoAction(iAction);

			if (childs != null)
			{
				foreach(IALink childNode in childs)
				{
					if (childNode.EvaluateLink(tree))
						return true;
				}
			}
		}

		// True whenever this node's condition passed, even if no child fired.
		return finalResult;
	}

	/// <summary>
	/// Grows the array by one per call, keeping insertion order as evaluation order.
	/// </summary>
	public void AddChildNode(IANode newNode)
	{
		if (childs == null)
		{
			childs = new IALink[1];
			childs[0] = new IALink(newNode);
		}
		else
		{
			int oldLenght = childs.Length;
			System.Array.Resize<IALink>(ref childs, oldLenght+1);
			childs[oldLenght] = new IALink(newNode);
		}
	}

	public void AddChildRandomNode(IANode newNode, int iRandomGate)
	{
		if (childs == null)
		{
			childs = new IALink[1];
			childs[0] = new IARandomLink(newNode, iRandomGate);
		}
		else
		{
			int oldLenght = childs.Length;
			System.Array.Resize<IALink>(ref childs, oldLenght+1);
			childs[oldLenght] = new IARandomLink(newNode, iRandomGate);
		}
	}

	/// <summary>
	/// Compares by reference; childs must be non-null or reading Length throws.
	/// </summary>
	public int FindIndexInChilds(IANode btNode)
	{
		int length = childs.Length;
		for (int i = 0; i < length; i++)
		{
			if (childs[i].node == btNode)
			{
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Only the first match is removed; later links shift left and the array shrinks, possibly to
	/// length zero rather than null.
	/// </summary>
	public bool RemoveOneNode(IANode btNode)
	{
		int length = childs.Length;
		int found = FindIndexInChilds(btNode);
		
		if (found > -1)
		{
			for (int i = found; i < length - 1; i++)
			{
				childs[i] = childs[i + 1];
			}
			
			Array.Resize<IALink>(ref childs, length - 1);
		}

		return found > -1;
	}

	public void IndexOffsetChild(IANode btNode, int offset)
	{
		int length = childs.Length;
		int found = FindIndexInChilds(btNode); 
		
		if (found > -1)
		{
			// Clamped then swapped, not shifted: with 4 children, index 1 and offset +5 gives 3,
			// exchanging the children at 1 and 3.
			int iNewIndex = found + offset;

			if (iNewIndex < 0)
				iNewIndex = 0;

			if (iNewIndex >= length)
				iNewIndex = length-1;

			if (iNewIndex != found)
			{
				IALink tempChild = childs[found];
				childs[found] = childs[iNewIndex];
				childs[iNewIndex] = tempChild;
			}
			
		}
	}

	public bool RemoveAllNodes()
	{
		childs=null;
		return true;
	}

	/// <summary>
	/// A leaf with condition 2 and action 5 writes "#2", "5", "&amp;" on separate lines; children
	/// appear between the action and "&amp;".
	/// </summary>
	public void ParseNode(System.IO.StreamWriter sw)
	{
		sw.Write("#");
		sw.WriteLine("" + iCondition);
		sw.WriteLine("" + iAction);
 
		if (childs != null)
		{
			foreach(IALink childNode in childs)
			{
				childNode.ParseLink(sw);
			}
		}
      
		sw.WriteLine("&");
	}

	/// <summary>
	/// Expects the leading '#' already consumed by the caller and replaces any existing children.
	/// </summary>
	public void ParseNode(System.IO.StreamReader sr)
	{
		iCondition = int.Parse(sr.ReadLine());
		iAction = int.Parse(sr.ReadLine());
		childs = null;
   		while(true)
		{
			// Other characters, such as the line break left after a child's '&', match no branch
			// and are skipped.
			char cIdenf = (char)sr.Read();

			if (cIdenf == '&')
				return;
 
			IANode newChildNode = new IANode(null, null);
			if (cIdenf == '$')
			{
				// Discards the rest of the "$" line, then the Read consumes the child's '#'.
				sr.ReadLine();
				sr.Read();
				newChildNode.ParseNode(sr);
				AddChildNode(newChildNode);
         	}
			else if (cIdenf == '%')
			{
				string sRandomGate = sr.ReadLine();
				sr.Read();
				newChildNode.ParseNode(sr);
				AddChildRandomNode(newChildNode, int.Parse(sRandomGate));
         	}
		}
	}
}
