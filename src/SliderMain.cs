/*
 * Holds two materials and a layer mask, and reports itself valid once Start has run.
 */
using UnityEngine;

public class SliderMain : MonoBehaviour {

  public Material grid;
  public Material puzzle;
  bool _isValid;
  public bool isValid{
    get{
      return _isValid;
    }
  }
  public int layerMask = 31;
  
	// Use this for initialization
	void Start () {
    _isValid = true;
	}
}
