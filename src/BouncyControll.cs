/*
 * Moves a physics ball that the player steers relative to a heading angle. A and D turn the
 * heading, and the arrow keys push along it or across it, but only while the ball counts as
 * grounded. Every collision refreshes a contact timestamp and plays a sound whose volume grows
 * with impact speed. Grounded lapses after contactTime seconds without contact, and falling below
 * y = -10 reloads the level.
 */
using UnityEngine;
using UnityEngine.UI;

public class BouncyControll : MonoBehaviour
{
    public int score;
    public float angle;
    private float then;
    private bool grounded;
    public float force = 4.8f;
    public float contactTime = 0.7f;
    private Vector3 forceVector;

    // Use this for initialization
    void Start()
    {
        // Overrides any values set in the inspector with the same defaults as the field
        // initializers.
        contactTime = 0.7f;
        force = 4.8f;
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Volume is speed squared over 50, so an impact at 5 units/s gives 25/50 = 0.5.
        GetComponent<AudioSource>().volume = collision.relativeVelocity.magnitude / 50f * collision.relativeVelocity.magnitude;
        gameObject.GetComponent<AudioSource>().Play();
        grounded = true;
        then = Time.time;
    }

    private void OnCollisionStay()
    {
        grounded = true;
        then = Time.time;
    }
    // Update is called once per frame
    void Update()
    {
        // Grounded survives 0.7 s after the last contact, so short bounces still allow steering.
        if (Time.time - then > contactTime)
        {
            grounded = false;
        }
        if (Input.GetKey(KeyCode.A))
        {
            // The angle is in radians and changes 0.01 per frame, so the turn rate follows the
            // frame rate.
            angle -= .01f;
        }
        if (Input.GetKey(KeyCode.D))
        {
            angle += .01f;
        }
        forceVector = new Vector3(0,0,0f);
        if (grounded)
        {
            if (Input.GetKey(KeyCode.LeftArrow))
            {
                // Left pushes along (-sin, cos) in x,z, which is +z at angle 0. Up pushes along
                // (cos, sin), which is +x. Opposite keys cancel each other out.
                forceVector.z += Mathf.Cos(angle);
                forceVector.x -= Mathf.Sin(angle);
        }
            if (Input.GetKey(KeyCode.RightArrow))
            {
                forceVector.z -= Mathf.Cos(angle);
                forceVector.x += Mathf.Sin(angle);
            }
            if (Input.GetKey(KeyCode.UpArrow))
            {
                forceVector.z += Mathf.Sin(angle);
                forceVector.x += Mathf.Cos(angle);
        }
            if (Input.GetKey(KeyCode.DownArrow))
            {
                forceVector.z -= Mathf.Sin(angle);
                forceVector.x -= Mathf.Cos(angle);
            }
            // Normalizing makes a diagonal push as strong as a single key.
            forceVector.Normalize();
            // VelocityChange ignores mass, so holding a key adds about 4.8 units/s of speed per
            // second.
            GetComponent<Rigidbody>().AddForce(forceVector * force * Time.deltaTime, ForceMode.VelocityChange);
        }
        
        if (GetComponent<Rigidbody>().position.y < -10)
        {
            Application.LoadLevel(Application.loadedLevel);
        }
    }
}
