using UnityEngine;

public class SwipeRotationPlayer : TouchLogicV2 {
    public float rotateSpeed;

    private float pitch;
    private float yaw;

    public Transform player;

    private Touch t;

    public override void OnTouchMoved()
    {
        t = Input.GetTouch(0);

        //Se hicieron operaciones para que el movimiento del mouse y la rotación sean parejo en todos los dispositivos
        float frameVelocity = Time.deltaTime/t.deltaTime;
        // Same scaling as SwipeRotation. A zero touch delta time falls back to 1.
        if (float.IsNaN (frameVelocity) || float.IsInfinity(frameVelocity))
            frameVelocity = 1;
        pitch -= t.deltaPosition.y * rotateSpeed * frameVelocity;
        yaw += t.deltaPosition.x * rotateSpeed * frameVelocity;

        pitch = Mathf.Clamp(pitch,-40,40);
        yaw = Mathf.Clamp(yaw,-60,60);

        // Rotates the player Transform, not this object, within ±40 degrees of pitch and ±60
        // degrees of yaw.
        player.eulerAngles = new Vector3(pitch,yaw-90,0);
    }
}
