/*
 * Destroys itself on its first collision, calling matarMonito on a "votante"-tagged NormalGuy or
 * leaving a decal on "Plane"; otherwise it expires after lifeTime seconds.
 */
using UnityEngine;

public class TomatoBehavior : MonoBehaviour {
	public GameObject decal;
	Quaternion rot;
	GameObject tempDecal;

	public float lifeTime = 5f;

	void OnCollisionEnter(Collision collision){
		if(collision.transform.tag == "votante")
		{
			NormalGuy normalGuy = collision.gameObject.GetComponent<NormalGuy>();
			normalGuy.matarMonito();
		}

		if(collision.transform.name == "Plane") {
			this.tempDecal = (GameObject)GameObject.Instantiate(this.decal, collision.contacts[0].point, Quaternion.identity);
			// The decal is raised 0.3 units above the contact point.
			tempDecal.transform.position += new Vector3(0, 0.3f, 0);
		}
		// Runs after both checks, so any collision removes the projectile.
		Destroy(this.gameObject);
	}

	void Update(){
		lifeTime -= Time.deltaTime;
		if (lifeTime <= 0) {
			Destroy (this.gameObject);}
	}
		
}
