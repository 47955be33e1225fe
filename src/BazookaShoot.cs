/*
 * Fires rigidbody projectiles along a ray through the crosshair and tracks a five-round magazine
 * shown as five UI images. Update computes the ray and advances the shot cooldown. Once the rounds
 * reach zero, Update refills the images one by one until the reload time passes. Shoot is called
 * from outside and spends a round only while the cooldown has enabled it. Both methods share
 * bulletsCounter, currentTomatoIndex and enabledShoots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class BazookaShoot : MonoBehaviour {

	public GameObject bulletPrefab;		
	public float shootForce;
	public float timeBetweenShoots;
	public float timeReload;
	
	public AudioSource shootAudio;
	public AudioClip shootSourceAudio;
	public AudioClip reloadSound;

	/// <summary>
	/// Indexed 0 to 4 by currentTomatoIndex, so it needs at least five images.
	/// </summary>
	public List<Image> tomatesRojos;

	private GameObject bulletInstance;
	private Rigidbody bulletRigidBody;
	private Ray shootRay;
	private Camera fpsCamera;
	private RectTransform targetTransform;

	private bool enabledShoots;
	private float timeBetweenShootsCounter;
	private float timeReloadCounter;
	private float timeReloadBulletCounter;
	private int bulletsCounter;
	private int currentTomatoIndex; 

	private GeneralAudioManager audioManager;
	private Gameplay gpInstance;
	private GeneralHUD gHUD;

	private float timeBetweenShootsReal;  
	private float timeReloadReal;

	void Start () 
	{

		fpsCamera = GameObject.Find("FPSCamera").GetComponent<Camera> ();
		targetTransform = GameObject.Find("TargetImage").GetComponent<RectTransform>();
		gHUD = GameObject.Find("GeneralHUD").GetComponent<GeneralHUD> ();
		audioManager = GameObject.Find("GeneralAudioManager").GetComponent<GeneralAudioManager> ();
	
		//----Initial Values-----------
		timeBetweenShootsCounter = 0 ;
		enabledShoots = false;
		bulletsCounter = 5;
		currentTomatoIndex = 4;

		gpInstance = GameObject.Find("Gameplay").GetComponent<Gameplay> ();

	}
	

	void Update () 
	{

		// Recomputed every frame from that frame's deltaTime; for example, timeBetweenShoots 0.5
		// at deltaTime 0.016 gives 0.5 × 130.5 × 0.016 ≈ 1.04 seconds.
		timeBetweenShootsReal = timeBetweenShoots * 130.5f * Time.deltaTime;  
		timeReloadReal = timeReload * 70.3f * Time.deltaTime; 

		shootRay = fpsCamera.ScreenPointToRay( new Vector3( targetTransform.localPosition.x + Screen.width * 0.5f, targetTransform.localPosition.y + Screen.height * 0.5f, 0F) );
		Debug.DrawRay (shootRay.origin,shootRay.direction * 500,Color.red);

		if (timeBetweenShootsCounter < timeBetweenShootsReal)
		{
			timeBetweenShootsCounter += Time.deltaTime;
		}
		else
		{
			enabledShoots = true;
		}

		// Runs after the cooldown check, so an empty magazine keeps enabledShoots false even after
		// the cooldown has elapsed.
		if (bulletsCounter <= 0) {

			enabledShoots = false;
			timeReloadCounter += Time.deltaTime;
			timeReloadBulletCounter += Time.deltaTime;

			// Each image fills over a fifth of the reload time. After five shots the index is 0,
			// so images 0 to 3 each fill and advance the index, and image 4 is set full when the
			// whole reload time ends.
			tomatesRojos[currentTomatoIndex].fillAmount = (timeReloadBulletCounter / (timeReloadReal / 5) );

			if(tomatesRojos[currentTomatoIndex].fillAmount >= 1 && currentTomatoIndex != 4){
				shootAudio.PlayOneShot(reloadSound);
				timeReloadBulletCounter = 0;
				currentTomatoIndex ++;
			}

			if (timeReloadCounter >= timeReloadReal) {
				tomatesRojos[currentTomatoIndex].fillAmount = 1;
				bulletsCounter = 5;
				timeReloadCounter = 0; 
				timeReloadBulletCounter = 0;
				enabledShoots = true;
			}
		}

	}

	public void Shoot()
	{
		if(enabledShoots)
		{
			if(audioManager.generalFXSoundEnabler){
				shootAudio.PlayOneShot (shootSourceAudio);
			}

			bulletInstance = Instantiate( bulletPrefab, transform.position , Quaternion.identity ) as GameObject;

			// Empties the current image, then steps down one, stopping at 0, so the fifth shot
			// empties image 0 without the index going negative.
			tomatesRojos[currentTomatoIndex].fillAmount = 0;

			if (currentTomatoIndex != 0) {
				currentTomatoIndex--;
			}
			
			bulletInstance.transform.rotation = transform.rotation;
			
			bulletRigidBody = bulletInstance.GetComponent<Rigidbody>(); 
			bulletRigidBody.AddForce( shootRay.direction * shootForce );	
			
			enabledShoots = false;
			timeBetweenShootsCounter = 0;
			
			bulletsCounter --;
		}
	}

	IEnumerator Reload()
	{
		yield return new WaitForSeconds(timeReloadReal);
		timeBetweenShootsCounter = 0; 
	}
}
