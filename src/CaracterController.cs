/*
 * Holds the character at "legs" height over whatever lies below by writing the rigidbody's
 * vertical velocity directly from a downward raycast. The Vertical axis moves it forward or back,
 * the Horizontal axis turns it in FixedUpdate, and a frame counter gates jumping. Enemy calls
 * die(), which freezes the character, plays the death animation and reloads the scene after 0.4 s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

    public class CaracterController : MonoBehaviour
    {

    public LayerMask ground;
    private float feet = 0.2f;
    public float legs;
    private float move;
    private float safe;
    public float jump;
    public float jumpinterval;
    private int rest;
    private Vector3 vel = new Vector3(0, 0, 0);
    private Animator anim;
    private bool grounded;
    private RaycastHit hit;

    public bool alive = true;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        vel = GetComponent<Rigidbody>().velocity;
        Ray downray = new Ray(transform.position, Vector3.down);
        // If the ray hits nothing, hit is empty and its distance reads 0.
        Physics.Raycast(downray, out hit);
        // With legs 1 and feet 0.2, a hit distance of 0.5 lifts at 0.5, 0.9 holds still, and 1.3
        // falls while resetting the jump counter.
        if (hit.distance < legs - feet)
        {
            vel.y = legs - hit.distance;
        }
        else if (hit.distance > legs)
        {
            rest = 0;
            vel.y -= 1.6f;
        }
        else
        {
            vel.y = 0;
        }

        // Reads the velocity from before this frame's write, so while rising at 1 or more,
        // steering and jumping are skipped.
        if (GetComponent<Rigidbody>().velocity.y < 1)
        {
            if (rest < jumpinterval)
            {
                rest+=1;
            }
            move = Input.GetAxis("Vertical");
            // Keeps the hover result while the horizontal part is rebuilt from the input.
            safe = vel.y;
            vel = 5 * transform.forward * move;
            vel.y = safe;
            anim.SetFloat("move", move);
            // A jump needs rest to have climbed back to jumpinterval frames since the last
            // airborne frame.
            if ((Input.GetKey(KeyCode.Space)) && rest == jumpinterval)
            {
                // A walk speed of 5 becomes 7.5 during the jump.
                vel *= 1.5f;
                vel.y = jump;
                anim.SetTrigger(Animator.StringToHash("Jump"));
            }
        }
        if (!alive)
        {
            vel = new Vector3(0, 0, 0);
            
        }
        GetComponent<Rigidbody>().velocity = vel;
        
    }

    void FixedUpdate()
    {
        // A full axis turns the character 100 degrees per second.
        transform.rotation *= Quaternion.AngleAxis(Input.GetAxis("Horizontal") * Time.deltaTime * 100, Vector3.up);
    }

    public void die()
    {
        alive = false;
            anim.SetTrigger(Animator.StringToHash("Die"));
        StartCoroutine(Restart(.4f));
    }

    IEnumerator Restart(float sec)
    {
        yield return new WaitForSeconds(sec);
        UnityEngine.SceneManagement.SceneManager.LoadScene(UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
    }
}
