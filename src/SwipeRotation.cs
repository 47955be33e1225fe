using UnityEngine;

public class SwipeRotation : TouchLogicV2 {
	public float rotateSpeed;

	private float pitch;
	private float yaw;

	private Vector2 tmp;

	private Touch t;

	public override void OnTouchMovedAnywhere()
	{
		t = Input.GetTouch(0);

		//Se hicieron operaciones para que el movimiento del mouse y la rotación sean parejo en todos los dispositivos
		tmp = TouchDeltaPositionFixed (t);

		//Validamos que no se mueva al tocar el abb
		if (t.position.x < 750) {
			// Touches at an x of 750 pixels or more are ignored.
			pitch -= tmp.y;
			yaw += tmp.x;

			pitch = Mathf.Clamp(pitch,-40,40);
			yaw = Mathf.Clamp(yaw,-60,60);

			// Pitch stays within ±40 degrees and yaw within ±60 degrees around a base yaw of -90.
			transform.eulerAngles = new Vector3(pitch,yaw-90,0);
		}
	}


	//Metodo para solucionar el error que depende del framerate!
	private Vector2 TouchDeltaPositionFixed(Touch t) {
		// Scales by frame time over touch time, so a 0.016 s frame and a 0.032 s touch give 0.5. A
		// zero touch time gives NaN or infinity, which falls back to 1.
		float frameVelocity = Time.deltaTime/t.deltaTime;
		if (float.IsNaN (frameVelocity) || float.IsInfinity(frameVelocity))        
			frameVelocity = 1;
		return t.deltaPosition * rotateSpeed * frameVelocity;
	}

}
