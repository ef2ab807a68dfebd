using UnityEngine;

public class TestingINput : MonoBehaviour 
{
  // Use this for initialization
  void Start () 
  {
  
  }
    
  // Update is called once per frame
  void Update () {
    // GetButton stays true while held, so each held frame logs again.
    if(Input.GetButton("Fire1")){
      Debug.Log("Fire1 pressed at "+Time.time+"!");
    }
    if(Input.GetButton("Fire2")){
      Debug.Log("Fire2 pressed at "+Time.time+"!");
    }
    if(Input.GetButton("Fire3")){
      Debug.Log("Fire3 pressed at "+Time.time+"!");
    }
  }
    
  void OnGUI(){
     // Get a reference to the current event.
     Event e = Event.current;
     if(!string.IsNullOrEmpty(e.commandName))
       Debug.Log("CommandName = "+ e.commandName);
     if(e.command)
       Debug.Log("Command = "+e.command);
     // Button 0 is the left mouse button, so it is skipped.
     if(e.button!=0)
       Debug.Log("Button = "+ e.button);
   }
}
