/*
 * Breaks a bomb into its pieces and fades its light, then removes itself. Explode detaches the
 * object, stops the fire particles, gives each piece a Rigidbody pushed by an explosion force from
 * a random point near it, starts the piece's material fade and enables its mesh collider. A
 * coroutine dims the light to zero over lightDuration and then destroys the object.
 */
using UnityEngine;
using System.Collections;

public class MarionetteBomb : MonoBehaviour {
	public GameObject[] trozos;
	public ParticleSystem fire;
	public Light light;
	public float fRandom, lightDuration = 2.5f, fForce = 150, fRadius = 100, massTrozo = .4f,
	blendSpeed = .6f;
	public Vector3 vOffsetExplosion = Vector3.zero;

	private float lightOffStartedAt;
	private float startIntensity;
	private LevelEnemies lvlEnemies;

	void Start () {
		if (light != null)
			startIntensity = light.intensity;
		lvlEnemies = LevelEnemies.GetLevelEnemies();
	}

	public void Explode () {
		transform.parent = null;
		fire.enableEmission = false;

		foreach (GameObject trozo in trozos) {
			Rigidbody rb = (Rigidbody) trozo.AddComponent(typeof(Rigidbody));
			MaterialFader fader = trozo.GetComponent<MaterialFader>();
			rb.isKinematic = false;
			rb.mass = massTrozo;
			trozo.layer = (int)CollisionLayers.TangibleEnemiesWall;
			// The blast center is offset randomly by up to fRandom around each piece, so the
			// pieces scatter in different directions.
			rb.AddExplosionForce(fForce, vOffsetExplosion+(rb.transform.position + Random.insideUnitSphere * fRandom), fRadius);
			fader.Fade(-blendSpeed);
			MeshCollider col = trozo.GetComponent<MeshCollider>();
			col.enabled = true;
			col.gameObject.layer = (int)CollisionLayers.Ghost;
        }

		lightOffStartedAt = Time.time;
		StartCoroutine(TurnOffLight());
	}

	private IEnumerator TurnOffLight () {
		if (light != null) {
			// Intensity falls linearly from its Start value; with no light the object is destroyed
			// at once.
			while (Time.time < lightOffStartedAt + lightDuration) {
				light.intensity = Mathf.Lerp(startIntensity, 0, (Time.time - lightOffStartedAt)/lightDuration);
                yield return 0;
			}
		}
		Destroy(gameObject);
	}
}
