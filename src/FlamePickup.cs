/*
 * Switches off the object's particle glow once the player touches its trigger.
 */
using UnityEngine;

public class FlamePickup : MonoBehaviour
{
    private ParticleSystem particles;


    void Start()
    {
        if (particles == null)
        {
            particles = GetComponent<ParticleSystem>();
        }
    }

    void OnTriggerEnter(Collider c)
    {
        if (c.tag == "Player")
        {
            particles.enableEmission = false;
        }
    }
}
