/*
 * Rebinds one keyboard or gamepad control when its menu button is clicked. OnClick blocks other
 * clicks through the shared static started, turns the root's other colliders into triggers and
 * starts DetectKeyAndRestore. That coroutine waits for OnGUI to record the pressed key in readed
 * or the pad input in finalInput. The new name goes onto this button's KeyCode label, a matching
 * label elsewhere is cleared (keyboard) or swapped (pad), and the set is stored. The coroutine
 * then restores menu input, waits for confirm inputs to be released and disables this component,
 * so OnGUI stops reading until the next click.
 */
using UnityEngine;
using System.Collections;

public class UISetKey : MonoBehaviour {

	/// <summary>
	/// Shared by every instance: -1 while a capture runs, otherwise the real time the last capture
	/// ended, so OnClick starts a capture only when none is running.
	/// </summary>
	public static float started = 0;
	public bool isPad;
	public string keyName = string.Empty;
	/// <summary>
	/// Key seen by OnGUI in keyboard mode; OnClick resets it to 0 and the coroutine waits until it
	/// is nonzero.
	/// </summary>
	KeyCode readed;

	/// <summary>
	/// Pad buttons "0" to "19" are polled, since the loop bound is inclusive.
	/// </summary>
	int totalButtons = 19;
	int totalAxis = 8;
	bool hasNegativeAxis = false;
	bool hasPositiveAxis = false;
	bool escapePressed = false;
	bool reading = false;
	string finalInput = string.Empty;
	/// <summary>
	/// Stays -1 until an axis leaves the dead zone; from then on only that axis is polled.
	/// </summary>
	int checkingAxis = -1;
	MenuBack menuBack;
	PersistentData pData;

	void Awake() {
		pData = PersistentData.FindPersistenData();
		menuBack = (MenuBack)transform.parent.GetComponent<MenuBack>();
	}

	/// <summary>
	/// Runs when OnClick re-enables the component after a previous capture disabled it, so pad
	/// state from that capture does not carry over.
	/// </summary>
	void OnEnable() {
		if (isPad) {
			hasNegativeAxis = false;
			hasPositiveAxis = false;
			escapePressed = false;
			finalInput = string.Empty;
			checkingAxis = -1;
		}
	}

	void OnClick() {
		if (started >= 0 && gameObject.activeSelf) {
			// Each capture ends by disabling the component; enabling it lets OnGUI read input
			// again.
			if (!enabled) {
				enabled = true;
			}
			gameObject.SendMessage ("SetPressedState", SendMessageOptions.DontRequireReceiver);
			DisableColliders ();
			// Claims the shared lock at once, so clicks on any UISetKey are ignored until this
			// capture ends.
			started = -1;
			readed = (KeyCode)0;
			StartCoroutine (DetectKeyAndRestore ());
		}
	}

	IEnumerator DetectKeyAndRestore() {
		UIIntergate intergate = UIIntergate.GetIntergate();
		menuBack.DisableEsc();
		intergate.ShowNewKeyText();
		UICamera.blockControl = true;
		KeyCode newKey = (KeyCode)0;

		if (!isPad) {
			// Polls once per frame; OnGUI fills readed between frames.
			while (newKey == 0) {
				newKey = readed;
				yield return 0;
			}
			
			// Escape cancels and leaves every label unchanged.
			if (newKey != KeyCode.Escape) {
				string newKeyName = UIIntergate.GetKeyName(newKey.ToString());	
				
				// Only the first other button showing the same name is cleared, so the key is not
				// shown on two buttons.
				foreach (GameObject key in intergate.keys) {
					if (key != gameObject) {
						UILabel otherUILabel = intergate.GetUILabel(key, false);
						string otherButtonKey = otherUILabel.text;
						
						if (newKeyName == otherButtonKey) {
							otherUILabel.text = string.Empty;
							break;
						}
					}
				}
				transform.FindChild("KeyCode").GetComponent<UILabel>().text = newKeyName;
				intergate.StoreKeys();
			}
		} else {// PAD
			// OnGUI starts reading pad input only from the frame after the click.
			yield return 0;
			reading = true;
			do {
				yield return 0;
			} while(string.IsNullOrEmpty(finalInput) && !escapePressed);
			reading = false;
			if (!escapePressed) {
				string newKeyName = UIIntergate.GetPadName(finalInput);			
				
				foreach (GameObject key in intergate.padKeys) {
					if (key != gameObject) {
						UILabel otherUILabel = intergate.GetUILabel(key, false);
						string otherButtonKey = otherUILabel.text;
						otherUILabel = intergate.GetUILabel(key, false);
						otherButtonKey = otherUILabel.text;
						// A clashing pad binding is swapped: the other button gets this button's
						// old name, read before this label is overwritten below.
						if (newKeyName == otherButtonKey) {
							otherUILabel.text = transform.FindChild("KeyCode").GetComponent<UILabel>().text;
							break;
						}
					}
				}
				transform.FindChild("KeyCode").GetComponent<UILabel>().text = newKeyName;
				intergate.StoreKeys();
			}
		}
		intergate.HideText();
		menuBack.EnableEsc();
		UICamera.blockControl = false;
		// Waits while Return, either mouse button or the pad OK input is held, so the press that
		// confirmed the binding does not click a button again once colliders return.
		while (enabled && (Input.GetKey(KeyCode.Return) || Input.GetMouseButton(0) || Input.GetMouseButton(1) || InputManager.OkPadPressed())) {
			yield return 0;
		}
		yield return 0;
		// Nonnegative again, which reopens OnClick for all instances.
		started = Time.realtimeSinceStartup;
		gameObject.SendMessage ("SetHoverState", SendMessageOptions.DontRequireReceiver);
		EnableColliders();
		// Stops OnGUI from reading until the next OnClick.
		enabled = false;
	}

	void OnGUI() {
		if (!isPad) {
			Event currentEvent = Event.current;
			
			// Keyboard events record a key only on the frame it goes down.
			if (currentEvent.isKey)	{
				if (currentEvent.keyCode != KeyCode.None) {
					if (Input.GetKeyDown(currentEvent.keyCode)) {
						readed = currentEvent.keyCode;
					}
				}
			} else if (currentEvent.isMouse) {
				KeyCode key = (KeyCode)0;
				try {
					// Mouse button 0 becomes "Mouse0", parsed to KeyCode.Mouse0; a button with no
					// such KeyCode leaves key at 0 and is ignored.
					key = (KeyCode)System.Enum.Parse(typeof(KeyCode), "Mouse" + currentEvent.button);
				} catch (System.Exception) {
					key = (KeyCode)0;
				}
				
				if (key != 0) {
					if (Input.GetMouseButtonDown(currentEvent.button)) {
						readed = key;
					}
				}
			} else if (currentEvent.alt) {
				// For modifier events, the left key is chosen when it went down this frame,
				// otherwise the right one.
				readed = Input.GetKeyDown(KeyCode.LeftAlt) ? KeyCode.LeftAlt : KeyCode.RightAlt;
			} else if (currentEvent.control) {
				readed = Input.GetKeyDown(KeyCode.LeftControl) ? KeyCode.LeftControl : KeyCode.RightControl;
			} else if (currentEvent.shift) {
				readed = Input.GetKeyDown(KeyCode.LeftShift) ? KeyCode.LeftShift : KeyCode.RightShift;
			} else if (currentEvent.command) {
				readed = Input.GetKeyDown(KeyCode.LeftCommand) ? KeyCode.LeftCommand : KeyCode.RightCommand;
			} else if (Input.GetKeyDown(KeyCode.CapsLock)) {
				readed = KeyCode.CapsLock;
			} else if (Input.GetKeyDown(KeyCode.Return)) {
				readed = KeyCode.Return;
			}
		} else if (reading) {
			Event currentEvent = Event.current;
			
			// Escape or a pad start button cancels; once set, no buttons or axes are read for the
			// rest of the capture.
			if ((currentEvent.isKey && currentEvent.keyCode == KeyCode.Escape) || InputManager.PadStartAnyPressed()) {
				escapePressed = true;
			}
			
			if (!escapePressed) {
				// If several buttons go down in one call, the highest number is kept.
				for (int j = 0; j <= totalButtons; j++) {
					if (Input.GetButtonDown(string.Empty + j)) {
						AssignButton(string.Empty + j);
					}
				}
				// Axes 3 to 8 only. After one leaves the 0.2 dead zone, only that axis is read; it
				// is assigned once it passes -0.8 or 0.8. Example: Axis5 at 0.5, then -0.9, gives
				// "=Axis5".
				for (int j = 3; j <= totalAxis; j++) {
					// If we're not checking an axis yet, look for movement
					if (checkingAxis == -1 || checkingAxis == j) {
						// Get the current value
						float currentAxisPosition = Input.GetAxisRaw("Axis" + j);
						
						// Detect whether this axis has negative movement
						if (currentAxisPosition >= -0.8 && currentAxisPosition <= -0.2f) {
							hasNegativeAxis = true;
						}
						
						// Detect whether this axis has positive movement
						if (currentAxisPosition >= 0.2f && currentAxisPosition <= 0.8f) {
							hasPositiveAxis = true;
						}
						
						// Once the axis has left the dead zone, keep checking only this axis
						if (hasNegativeAxis || hasPositiveAxis) {
							// Other axes fail the check above from here on.
							checkingAxis = j;
							
							if(currentAxisPosition < -0.8f) {
								hasNegativeAxis = true;
								
								// Example: Axis4 at -0.5 then -0.9 sets only hasNegativeAxis,
								// giving "-Axis4".
								AssignAxis("Axis" + j, hasNegativeAxis, hasPositiveAxis);
							}
							if(currentAxisPosition > 0.8f) {
								hasPositiveAxis = true;
								
								AssignAxis("Axis" + j, hasNegativeAxis, hasPositiveAxis);
							}
						}
					}
				}
			}
		}
	}

	void AssignButton(string inputDetected) {
		finalInput = inputDetected;
	}
	
	/// <summary>
	/// Prefix is "=" when both directions were seen, "-" for only negative, "+" otherwise.
	/// </summary>
	void AssignAxis(string inputDetected, bool negativeAxis, bool positiveAxis) {
		if(negativeAxis && positiveAxis) {
			finalInput = "=" + inputDetected;
		} else if(negativeAxis) {
			finalInput = "-" + inputDetected;
		} else {
			finalInput = "+" + inputDetected;
		}
	}

	/// <summary>
	/// Every collider under the root except this button's becomes a trigger while capturing.
	/// </summary>
	void DisableColliders () {
		GameObject parent = GetParent(gameObject);
		foreach (Collider coll in parent.GetComponentsInChildren<Collider> ()) {
			if (coll.gameObject != gameObject) {
				coll.isTrigger = true;
			}
		}
	}

	/// <summary>
	/// Sets isTrigger false on every collider under the root, this button's included.
	/// </summary>
	void EnableColliders() {
		GameObject parent = GetParent(gameObject);
		foreach (Collider coll in parent.GetComponentsInChildren<Collider> ()) {
			coll.isTrigger = false;
		}		
	}

	/// <summary>
	/// Walks parents recursively and returns the topmost object, or gob itself when it has no
	/// parent.
	/// </summary>
	GameObject GetParent (GameObject gob) {
		if (gob.transform.parent != null) {
			return GetParent(gob.transform.parent.gameObject);
		} else {
			return gob;
		}
	}
}
