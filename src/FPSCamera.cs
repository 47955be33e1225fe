/*
 * Rotates the object from the joystick. Each frame it takes the offset of the UI object named
 * "Joystick" from where it sat at start, scales it, adds it to yaw and pitch, clamps both to their
 * ranges and applies them as local Euler angles.
 */
using UnityEngine;
using Parse;

public class FPSCamera : MonoBehaviour {

	public float maxRotX = 60.0f;
	public float minRotX = -60.0f;
	
	public float maxRotY = 60.0f;
	public float minRotY = -60.0f;

	public float speedRotationX;
	public float speedRotationY;

	private float rotX;
	private float rotY;

	private RectTransform joy;
	private float deltaX, deltaY;

	private Vector3 startJoyPosition;
	private Vector3 deltaJoyPosition;

	void Start() {

		joy = GameObject.Find ("Joystick").GetComponent<RectTransform>();
		startJoyPosition = joy.transform.position;
	}

    void Update()
    {

		deltaJoyPosition = joy.transform.position - startJoyPosition;
		// With speed 60, a joystick offset of 100 units becomes 1 after scaling and turns the view
		// 60 degrees per second.
		deltaJoyPosition = deltaJoyPosition * .01f;

		rotX += deltaJoyPosition.x * speedRotationX * Time.deltaTime;
		rotY += deltaJoyPosition.y * speedRotationY * Time.deltaTime;
			
		rotX = Mathf.Clamp(rotX, minRotX, maxRotX);
		rotY = Mathf.Clamp(rotY, minRotY, maxRotY);
		
		transform.localEulerAngles = new Vector3(-rotY, rotX);
    }
}
