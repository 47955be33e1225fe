using UnityEngine;

/// <summary>
/// Update is empty, so attaching this changes nothing at runtime.
/// </summary>
public class MouseLocker : MonoBehaviour {

	// Update is called once per frame
	void Update () {
	}
}
