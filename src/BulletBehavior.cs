/*
 * Logs every collision, calls matarMonito on hit objects named NormalGuy(Clone), and destroys the
 * projectile whatever it hits.
 */
using UnityEngine;

public class BulletBehavior : MonoBehaviour
{
    void OnCollisionEnter(Collision collision)
    {
        Debug.Log("Está detectando la colisión");

        Debug.Log("Chocó con esto: " + collision.transform.name);

        if (collision.transform.name == "NormalGuy(Clone)")
        {
            collision.gameObject.GetComponent<NormalGuy>().matarMonito();
        }

        Destroy(gameObject);
    }
}
