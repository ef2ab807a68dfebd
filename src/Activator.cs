/*
 * Switches a set of GameObjects between two states when an object tagged "Player", or any object
 * beneath one in the hierarchy, enters or leaves this trigger. Awake does its work only once,
 * guarded by init, so ForceEnter and ForceExit can call it first if needed. It disables the
 * component's effect when a DestroyBySwitch on this object wants to be destroyed, can expand the
 * list with every descendant, and puts each item in its resting state. Enter and exit then apply
 * the opposite states through Activate, either all at once or staggered by coroutines.
 */
using UnityEngine;
using System.Collections;

//The following script makes a gameobject active when a charactarer with a defined tag is inside the trigger, and deactivates it when they are not.

public class Activator : MonoBehaviour
{
			
	/// <summary>
	/// Items switched by this trigger. Null entries are skipped everywhere, and Awake may replace
	/// the array with a flattened copy.
	/// </summary>
	public GameObject[] activableItems;
    /// <summary>
    /// When true, items start active, are turned off on enter and are turned back on at exit.
    /// </summary>
    public bool reversed;
    public bool getChildrensFromActivables;
    /// <summary>
    /// Keeps repeated OnTriggerEnter or OnTriggerExit calls from firing again while the state is
    /// unchanged.
    /// </summary>
    private bool isInside;
	private string usedTag = "Player"; // The tag for the target (Which is normally the character).
    private bool init = false;
    /// <summary>
    /// Cleared in Awake if any DestroyBySwitch on this object wants to be destroyed. After that,
    /// enter and exit do nothing.
    /// </summary>
    private bool canActivate = true;
    /// <summary>
    /// When set, Activate sends this message name as well as or instead of calling SetActive; see
    /// Activate for how on and off differ.
    /// </summary>
    public string messageOn = string.Empty;
    public string messageOff = string.Empty;
    public bool worksOnEnter = true, worksOnExit = true;
    /// <summary>
    /// Seconds over which entering or exiting spreads the switching across the items. Zero or less
    /// switches everything at once.
    /// </summary>
    public float enterTime = 0f, exitTime = 0f;
    // This script checks to see if a game object enters the trigger- all colliders must have a rigidbody attached in order for this to work.

    void Awake()
    {
        
        if (!init)
        {
            
            DestroyBySwitch[] destr = GetComponents<DestroyBySwitch>();
            foreach (DestroyBySwitch d in destr)
            {
                if (d.WantsToBeDestroyed())
                {
                    canActivate = false;
                }
            }
			
			init = true;
			
            if (canActivate)
            {
            	// Builds a new array depth first, with each non-null item followed by all its
            	// descendants. For example, [A, B], where A has child A1 with child A2, becomes
            	// [A, A1, A2, B]. An item that is also a descendant of another listed item appears
            	// twice.
            	if (getChildrensFromActivables) {
					GameObject[] empty = new GameObject[0];
		            
		            foreach(GameObject g in activableItems) {
		            	if (g != null) {
			            	System.Array.Resize(ref empty, empty.Length + 1);
			            	empty[empty.Length - 1] = g;
			            	GameObject[] childs = GetChildren(g);
			            	foreach (GameObject c in childs)
			            	{
			            		System.Array.Resize(ref empty, empty.Length + 1);
				            	empty[empty.Length - 1] = c;
			            	}
		            	}
		            }
		            
		            activableItems = empty;
				}
            	
				for (int i = 0; i < activableItems.Length; i++)
				{
                    if (activableItems[i] != null)
                    {
                        // Resting state: inactive by default, active when reversed. SetActive is
                        // called directly here, so no message is sent.
                        activableItems[i].SetActive(reversed);
                    }
				}
			}
		}
	}

    /// <summary>
    /// Recursively collects every descendant of parent in depth-first order, growing the array one
    /// element at a time. It returns an empty array for a null parent or a leaf.
    /// </summary>
    private GameObject[] GetChildren(GameObject parent)
    {
    	GameObject[] childrens = new GameObject[0];
    	if (parent != null)
    	{
	    	for (int i = 0; i < parent.transform.childCount; i++)
	    	{
	    		System.Array.Resize(ref childrens, childrens.Length + 1);
	    		GameObject c = parent.transform.GetChild(i).gameObject;
            	childrens[childrens.Length - 1] = c;
            	GameObject[] childs = GetChildren(c);
            	foreach (GameObject cc in childs)
            	{
            		System.Array.Resize(ref childrens, childrens.Length + 1);
	            	childrens[childrens.Length - 1] = cc;
            	}
	    	}
    	}
    	return childrens;
    }
	
	void OnTriggerEnter(Collider other)
	{
		// isInside stops a second tagged collider, such as another child collider of the same
		// character, from triggering again while already inside.
		if (!isInside && CorrectTag(other.gameObject))
        {
            ForceEnter();
		}
	}

    public void ForceEnter()
    {
        if (!init) { Awake(); }
        if (canActivate)
        {
            isInside = true;
            if (worksOnEnter)
            {
                if (enterTime <= 0)
                {
                    foreach (GameObject gob in activableItems)
                    {
                        Activate(gob, !reversed);
                    }
                }
                else
                {
                    // Stops a staggered exit still in progress so the two sequences don't
                    // interleave. Stopping by string only affects coroutines that were started by
                    // name.
                    StopCoroutine("DeactivateGobsInTime");
                    StartCoroutine("ActivateGobsInTime");
                }
            }
        }
    }

    /// <summary>
    /// Item i switches once Time.time reaches startTime + enterTime * i / n. With 4 items and
    /// enterTime 2, that is after 0, 0.5, 1 and 1.5 seconds, so the first switches at once and the
    /// last before enterTime ends.
    /// </summary>
    IEnumerator ActivateGobsInTime()
    {
        float startTime = Time.time;
        for (int i = 0; i < activableItems.Length; i++)
        {
            while (Time.time < Mathf.Lerp(startTime, startTime + enterTime, (float)i / activableItems.Length))
            {
                yield return 0;
            }
            Activate(activableItems[i], !reversed);
        }
    }

    /// <summary>
    /// Uses the same staggering as ActivateGobsInTime, but with exitTime, and returns items to
    /// their resting state.
    /// </summary>
    IEnumerator DeactivateGobsInTime()
    {
        float startTime = Time.time;
        for (int i = 0; i < activableItems.Length; i++)
        {
            while (Time.time < Mathf.Lerp(startTime, startTime + exitTime, (float)i / activableItems.Length))
            {
                yield return 0;
            }
            Activate(activableItems[i], reversed);
        }
    }

	void OnTriggerExit(Collider other)
	{
		if (isInside && CorrectTag(other.gameObject))
        {
            ForceExit();
		}
	}

    public void ForceExit()
    {
        if (!init) { Awake(); }
        if (canActivate)
        {
            isInside = false;
            if (worksOnExit)
            {
                if (exitTime <= 0)
                {
                    foreach (GameObject gob in activableItems)
                    {
                        Activate(gob, reversed);
                    }
                }
                else
                {
                    StopCoroutine("ActivateGobsInTime");
                    StartCoroutine("DeactivateGobsInTime");
                }
            }
        }
    }
	
	/// <summary>
	/// Walks up the parent chain until an object carries usedTag, so a collider on any child of the
	/// character counts. The cast to bool is Unity's existence check on that object.
	/// </summary>
	bool CorrectTag(GameObject son)
	{
		
		if (son.tag == usedTag) {
			
			return (bool)son;
		}
		else if (son.transform.parent != null) {
			
			return CorrectTag(son.transform.parent.gameObject);
		}
		
		return false;
	}

    /// <summary>
    /// Without a message, this simply sets the active state. With one, turning on activates the
    /// object before sending messageOn. Turning off only sends messageOff and leaves the object
    /// active, so the receiver must handle deactivation.
    /// </summary>
    void Activate(GameObject gob, bool turnOn)
    {
        if (gob != null)
        {
            string message = turnOn ? messageOn : messageOff;
            if (!string.IsNullOrEmpty(message))
            {
                if (turnOn)
                {
                    gob.SetActive(turnOn);
                }
                gob.SendMessage(message);
            }
            else
            {
                gob.SetActive(turnOn);
            }
            
        }
	}
}
