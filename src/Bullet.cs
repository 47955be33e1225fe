/*
 * On hitting anything but an object named Player, destroys itself and leaves a decal at the first
 * contact point, facing along the surface normal and parented to the hit object.
 */
using UnityEngine;

public class Bullet : MonoBehaviour 
{

	public float force;
	public GameObject decal;
	
	private Quaternion rot;
	private GameObject tempDecal;
	
	void OnCollisionEnter ( Collision collision )
	{
		if( collision.gameObject.name != "Player" )
		{
			Destroy( gameObject );
			rot = Quaternion.FromToRotation ( Vector3.back , collision.contacts[0].normal);
			tempDecal = Instantiate(decal , collision.contacts[0].point , rot ) as GameObject;
			tempDecal.transform.parent = collision.gameObject.transform;
		}
	}

}
