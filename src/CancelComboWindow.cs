/*
 * Serializable data for a combo cancel window: frame range, required skill, input command, next
 * animation and condition.
 */
using UnityEngine;

[System.Serializable]
public class CancelComboWindow
{
	public enum CancelMethod { METHOD_INSTANT, METHOD_BUFFER };
	
	public ImproveSkill skillReq;
	public float iOnFrame = -1;
	public float iOffFrame = -1;
	public string command = string.Empty;
	public string nextAnim = string.Empty;
	
	public string sCancelCondition = string.Empty;
	
	
}
