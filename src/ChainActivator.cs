/*
 * Sets the Baal gate chains to chainStateEnter when the player enters this trigger and to
 * chainStateExit when the player leaves it.
 */
using UnityEngine;

public class ChainActivator : MonoBehaviour
{
	public BaalGateIA baal;
	public bool chainStateEnter = true;
	public bool chainStateExit;

	private void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			baal.ChainsActive(chainStateEnter);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			baal.ChainsActive(chainStateExit);
		}
	}
}
