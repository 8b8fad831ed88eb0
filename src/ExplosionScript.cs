/*
 * Plays an explosion sound on start and damages or clears what it touches until its capsule
 * collider is switched off a tenth of a second later. Enemies take 50 damage; blocked doors are
 * hidden and replaced by a door explosion.
 */
using UnityEngine;

public class ExplosionScript : MonoBehaviour {

	public GameObject DoorExplosion;
	public AudioClip ExplosionSound;

	// Use this for initialization
	void Start () {
		// DestroyNow only disables the collider, so collisions count only during the first 0.1
		// seconds.
		Invoke("DestroyNow",0.1f);
		playSound(ExplosionSound);
	}

	void Update () {
		
	}

	void playSound(AudioClip sound)  {
		// Needs an AudioSource on this same object.
		gameObject.GetComponent<AudioSource>().PlayOneShot(sound);
	}

	void OnCollisionEnter(Collision collision){

		if (collision.gameObject.tag.Equals(Constants.TANK3D_TAG_ENEMY)) {

			HealthController hc = collision.gameObject.GetComponent<HealthController> ();
			if (hc != null) {
				hc.getHitWithDamage (50f);
			}
		} else if (collision.gameObject.tag.Equals("BlockedDoor")) {
			collision.gameObject.SetActive (false);
			// Spawns 0.5 units above the door's position.
			Instantiate (DoorExplosion, new Vector3 (collision.transform.position.x, collision.transform.position.y + 0.5f, collision.transform.position.z), Quaternion.identity);
		}
	}

	void DestroyNow () {
		gameObject.GetComponent<CapsuleCollider> ().enabled = false;
	}

}
