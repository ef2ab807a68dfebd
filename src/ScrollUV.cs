/*
 * Scrolls the main texture by setting its offset to elapsed time times each axis speed, e.g. 0.5
 * per second.
 */
using UnityEngine;

public class ScrollUV : MonoBehaviour {

  public float scrollSpeed_X = 0.5f;
  public float scrollSpeed_Y = 0.5f;

  public void Main( ) {

  }

  public void Update( ) {

    float speed_X = Time.time * scrollSpeed_X;
    float speed_Y = Time.time * scrollSpeed_Y;
    GetComponent<Renderer>().material.mainTextureOffset = 
      new Vector2( speed_X, speed_Y );
  }
	
}
