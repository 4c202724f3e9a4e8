/*
 * Reloads the current scene as soon as the Player-tagged object enters this trigger.
 */
using UnityEngine;

public class jewel : MonoBehaviour {

	void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.tag == "Player")
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);

        }

        }

}
