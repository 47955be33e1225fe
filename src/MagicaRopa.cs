using UnityEngine;

/// <summary>
/// Holds an outfit type and a material; the trigger for the Player tag currently has no effect.
/// </summary>
public class MagicaRopa : MonoBehaviour {
	public enum TipoRopa {normal, magica, gratis, campañaBuena}; //Cada EnemyNMS particular tendrá este valor
	public Material denominator;
	public TipoRopa tipoRopa;
	public void OnTriggerStay( Collider collider ) {
		if(collider.gameObject.tag == "Player"){
		}
	}
}
