/*
 * Holds serialized data describing a cutscene. CutscenePlayer carries the playback settings and an
 * ordered list of CutsceneAction steps; each step has optional TalkCondition checks and TalkOption
 * branches that point at other cutscene players. The only behaviour here is TriggerEvent, which
 * marks every action with a matching name so that the action reports IsTriggered.
 */
using System;
using UnityEngine;

[Serializable]
public class TalkCondition
{
	public ConditionType[] conditionType;
	public E_PSwitchs[] switchCondition;
	public int[] itemId;
	public SwitchValue[] conditionValue;
	public int[] value;
}

[Serializable]
public class TalkOption
{
	public string[] optionText;

	public CutscenePlayer[] options;
}

[Serializable]
public class CutsceneAction
{
	public string name;

	public string info;

	public bool infoAlignRight;

	public bool infoOneTimeOption;

	public GameObject target;

	public bool instantAction;

	public bool hideTextHidesBGTexture;

	public bool needsInputToContinue;

	public bool waitToFinishAnim;

	public bool waitForEventTrigger;

	/// <summary>
	/// Set only through Trigger and never cleared in this class, so an action stays triggered for
	/// the life of the object once its event fires.
	/// </summary>
	private bool hasBeenTriggeredByEvent;

	public ActionType action;

	public AudioClip playSound;

	public bool hidesTextAfter = true;

	public float minDuration = 0.5f;

	public bool soundOnlyInAction = true;

	public bool soundIsVoice = true;

	public bool ignoreSkip;

	public TalkCondition[] condition;

	public int conditionsNeeded = 1;

	public SwitchValue condNeededValueMustBe;

	public TalkOption options;

	public CutsceneAction()
	{
	}

	public CutsceneAction(string name, ActionType action)
	{
		this.name = name;
		this.action = action;
	}

	public void Trigger()
	{
		hasBeenTriggeredByEvent = true;
	}

	public bool IsTriggered
	{
		get
		{
			return hasBeenTriggeredByEvent;
		}
	}
}

public class CutscenePlayer : MonoBehaviour
{
	public int priority;

	public bool usesPriority = true;

	public TalkCondition[] optionCondition;

	public int conditionsNeeded = 1;

	public SwitchValue condNeededValueMustBe;

	public bool hideMinimap = true;

	public bool showMinimapAfter = true;

	public bool waitUntilGrounded;

	public GameObject childrens;

	public PlayerNames playerUsed;

	public string msgOnStart;

	public GameObject startMsgTarget;

	public string msgOnFinish;

	public GameObject finishMsgTarget;

	public bool showBlackBackground;

	public bool showTalkBackground;

	public bool showInferiorBar;

	public bool showSuperiorBar;

	public bool hideBarsOnHideGui;

	public bool hideBarsAfter = true;

	public bool blockPlayerControl;

	public bool restorePlayerControl = true;

	public bool hidePlayerMesh;

	public bool restorePlayerMeshAfter = true;

	public bool hideGameGui;

	public bool restoreGameGuiAfter = true;

	public bool blockCamera;

	public bool restoreCamera = true;

	public bool camGetsAudioListener = true;

	public bool getCamControlOnStart;

	public bool blockInteractText;

	public bool restoreInteractText;

	public bool destroyAfter;

	public bool disableTalkboxAfter;

	public bool destroyOnlyScript;

	public bool destroyCutscene;

	public bool unloadUnusedAssetsAfter;

	public float previousWait;

	public bool artisticFade;

	public bool fadeOut;

	public bool fadeIn;

	public bool fadeOutB4FadeIn;

	public bool blackFade = true;

	public bool movePlayerToCheckPoint;

	public bool reducesAmbientSounds = true;

	public bool canSkipSequence = true;

	public bool restorePauseOnSkip = true;

	public bool canSkipWithPadCancel;

	/// <summary>
	/// Steps of the cutscene; TriggerEvent searches this array by name.
	/// </summary>
	public CutsceneAction[] actions;

	public SwitchState switchRequisitesNTrigger;

	public void TriggerEvent(string eventName)
	{
		// Names need not be unique, so every matching action is triggered, and an unknown name
		// changes nothing.
		foreach (CutsceneAction cutsceneAction in actions)
		{
			if (cutsceneAction.name == eventName)
			{
				cutsceneAction.Trigger();
			}
		}
	}
}
