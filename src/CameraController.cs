/*
 * Each frame after the updates, places the camera behind and above the Player-tagged object and
 * aims it just above that object. Escape quits.
 */
using UnityEngine;

public class CameraController : MonoBehaviour {
    
    GameObject target;

	// Use this for initialization
	void Start () {
        target = GameObject.FindWithTag("Player");

    }
	
    void LateUpdate()
    {
        if (target.GetComponent<CaracterController>().alive)
        {
            // The offset sits 6 back and 4 up in the player's frame. Once the player is dead the
            // camera stops moving but still tracks.
            transform.position = target.transform.position + target.transform.rotation * new Vector3(0, 4, -6);
        }
		gameObject.transform.LookAt (target.transform.position + 2 * Vector3.up);
		if (Input.GetKey (KeyCode.Escape)) {
			Application.Quit ();
		}
    }

}
