/*
 * Tracks one ballot box's vote counts. DisableUrna retags it and hides its voting child, and
 * setTexture picks a burn texture from the bad-vote count.
 */
using UnityEngine;

public class Urna : MonoBehaviour {
	public bool disponible = true;
	
	public int votosBuenos;
	public int votosMalos;

	public Texture2D medioQuemada;
	public Texture2D MuyQuemada;


	public void DisableUrna(){
		disponible = false;
		tag = "podrida";

		transform.Find ("CasillaVotacion").gameObject.SetActive (false);
	}

	
		//EFECTO FUEGO:
		private GameObject smallFireInst;
		private GameObject highFireInst;

		public void setTexture(){
	
		// Only counts 1 and 2 swap the texture; 0, 3 or more leave it as is.
		switch (votosMalos) {
			case 1:
				transform.GetChild(0).GetChild(1).renderer.material.mainTexture = medioQuemada;
			break;
		case 2:
				transform.GetChild(0).GetChild(1).renderer.material.mainTexture = MuyQuemada;
			break;
		case 3:
			break;
			}
	}
	
}
