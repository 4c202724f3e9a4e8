/*
 * Chases the Player-tagged object once it is within 20 horizontal units, turning toward it and
 * walking forward until it is within range. The enemy stops when something other than the player
 * blocks it within range. It hovers on a downward ray the same way the character does. When its
 * forward ray finds the player within range, it triggers the attack and enters killing mode, where
 * every attacktime seconds it checks again and calls die() on the player.
 */
using UnityEngine;
using UnityEngine.UI;

    public class Enemy : MonoBehaviour
    {

    GameObject target;
	Animator anim;
    public LayerMask ground;
    private float distance;
    public Text testText;
    public float legs;
    public float raiseCentre;
    public float speed;
    public float range;
    public float attacktime;
    private float safe;
    bool grounded;
    Vector3 vel;
    Vector3 targ;
    private float counter = 0;
    RaycastHit hit;
    RaycastHit attackhit;
    string targethit;
    bool killing = false;
    void Start()
    {
        target = GameObject.FindWithTag("Player");
		anim = GetComponent<Animator>();
    }

    void Update()
    {
        //initialising y velocity
        vel = GetComponent<Rigidbody>().velocity;
        // Removing the vertical difference leaves only the horizontal distance, so an offset of
        // (3, 5, 4) gives 5.
        distance = (target.transform.position - transform.position-Vector3.up * (target.transform.position.y-transform.position.y)).magnitude;
        Ray rayattack = new Ray(transform.position + raiseCentre * Vector3.up, transform.forward);
        // A ray that hits nothing reads as out of range.
        if (!Physics.Raycast(rayattack, out attackhit)) attackhit.distance = Mathf.Infinity;
        Ray downray = new Ray(transform.position + raiseCentre * Vector3.up, -Vector3.up);
        Physics.Raycast(downray, out hit);
        // Unlike the character, there is no dead band: it either lifts by the gap or falls 1.6 per
        // frame.
        if (hit.distance < legs)
        {
            vel.y = legs - hit.distance;
        }
        else
        {
            vel.y -= 1.6f;
        }
        //do this if it sees target but hasnt killed them yet, yet at end of if statement will run
        if ((distance<20) && (distance>range))
        {
            //if in attacking mode, and the thing it attacks is a wall
            if (((attackhit.distance <=range)&&(attackhit.transform.gameObject.tag!="Player")))
            {
                // A non-player obstacle within range halts the horizontal motion.
                vel = new Vector3(0, vel.y, 0);
            }
            //else ifthats not the case, or its just walking
            else
            {
                    // Moves at speed along the horizontal part of its facing.
                    vel = new Vector3(speed * transform.forward.x, vel.y, speed * transform.forward.z);
            }
        }
        // when it is standing still
        else
        {
            vel = new Vector3(0, vel.y, 0);
        }
        
        if(distance<20)
        {
            targ = new Vector3(target.transform.position.x-transform.position.x, 0, target.transform.position.z - transform.position.z );
            // Turns at most 150 degrees per second toward the flattened direction to the target.
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(targ),150 * Time.deltaTime );
        }
        //attack animation
        if ((attackhit.distance < range)&& (target.GetComponent<CaracterController>().alive)&&(attackhit.transform.gameObject.tag == "Player"))
        {
            anim.SetTrigger(Animator.StringToHash("attack"));
            // Killing stays set from here on, so the timed check below keeps repeating.
            killing = true;
        }
        // Feeds the squared horizontal speed, so a speed of 3 gives 9.
        anim.SetFloat("move", vel.x * vel.x + vel.z * vel.z);

        GetComponent<Rigidbody>().velocity = vel;

        if (killing)
        {
            counter += Time.deltaTime;
            // After attacktime seconds the hit is checked again, so a player who left the ray
            // survives. The counter then resets and the cycle repeats.
            if (counter>attacktime)
            {
                
                if ((attackhit.distance < range)&& (target.GetComponent<CaracterController>().alive)&&(attackhit.transform.gameObject.tag == "Player"))
                {
                    target.GetComponent<CaracterController>().die();
                }
                counter = 0;
            }
        }

        
    }
}
