/*
 * Each frame casts a ray from the camera through the crosshair image and draws it for debugging.
 * Each physics step then turns the object toward the point that far along the ray, so it aims
 * where the crosshair points.
 */
using UnityEngine;

public class BazookaBehavior : MonoBehaviour {

	public float distanceOfPointToView = 300f;

	private RectTransform targetTransform;
	private Camera fpsCamera;
	private Ray rayFromCameraToWorld ;

	void Start () 
	{

		targetTransform = GameObject.Find("TargetImage").GetComponent<RectTransform>();
		fpsCamera = GameObject.Find("FPSCamera").GetComponent<Camera>();
	
	}

	void Update () 
	{

		Debug.Log("Esto es anchor" +targetTransform.anchoredPosition );

		// Adding half the screen size turns the image's local position, measured from the screen
		// centre, into pixel coordinates.
		rayFromCameraToWorld = fpsCamera.ScreenPointToRay( new Vector3( targetTransform.localPosition.x + Screen.width * 0.5f, targetTransform.localPosition.y + Screen.height * 0.5f, 0F) );
		Debug.DrawRay (rayFromCameraToWorld.origin, rayFromCameraToWorld.direction * distanceOfPointToView,Color.magenta);


	}

	void FixedUpdate()
	{

		// Aims at the point of the crosshair ray at that distance from the camera.
		transform.LookAt( rayFromCameraToWorld.origin + rayFromCameraToWorld.direction * distanceOfPointToView );

	}
}
