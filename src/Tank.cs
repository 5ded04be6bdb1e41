/*
 * Runs a player tank whose abilities come from the parts it carries. Each frame, Update advances a
 * survival timer, then moves, turns and aims the tank and recomputes its speed. The lists
 * PartList, BrokenWheelList and BrokenReactorList, with the counters nbWheel and nbReactor, are
 * kept in step as parts are lost (shot out or knocked off by lasers) and picked back up through
 * trigger events. Items tagged "Object" are collected into ItemList and can be fired back out.
 * When a laser hits a tank with no parts left, GameOver is set, Update stops the game, and a click
 * reloads scene 0.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class Tank : MonoBehaviour
{
    public float speed = 3;
    public float jumpSpeed = 4;
    public float gravity = 20;
    /// <summary>
    /// Static, so it is shared by every Tank instance; Start resets it because a static value
    /// survives the scene reload done on game over.
    /// </summary>
    public static bool GameOver = false;
    public GameObject GameOverScreen;
    private float timer = 0;
    public Text Score;
    public Text ScoreBas;
    public Text ScoreHaut;
    public Text EndScore;
    public GameObject Explosion;
    
    private Vector3 moveDirection = Vector3.zero;
    private Vector3 lookDirection = Vector3.zero;

    public GameObject MainPart;
    public Texture MainPartTexture;
    /// <summary>
    /// True for the one second that DamageManager runs, so lasers that hit in that window cause no
    /// part loss.
    /// </summary>
    bool Immune = false;

    public GameObject CanonObject;
    public GameObject ReactorObject;
    public GameObject WheelObject;
    public GameObject AimObect;
    public GameObject Canon;

    public AudioClip ShootSound;
    public AudioClip CollectSound;

    CharacterController controller;
    Rigidbody rigidbody;

    public float reloadTime = 0.5f;
    float reload;
    float currReloadTime;
    /// <summary>
    /// Written by TankManager after Move has used it, so Move uses the previous frame's value and
    /// the very first frame moves at speed 0.
    /// </summary>
    float currSpeed;

    public List<GameObject> ItemList;// contain all the object collected
    public List<GameObject> PartList;// contain all the part the tank has
    public List<GameObject> BrokenWheelList;// all the .. the tank had but is brekon now
    public List<GameObject> BrokenReactorList;

   
    /// <summary>
    /// Float counters that must stay equal to the number of "WheelNormal" and "ReactorNormal" parts
    /// in PartList; every place that adds or removes such a part also adjusts these.
    /// </summary>
    float nbWheel = 0;
    float nbReactor = 0;
    // Use this for initialization
    void Start()
    {
        timer = 0;
        GameOver = false;


        // Wheels and reactors are counted once here, and from then on the counters are only
        // changed step by step, so PartList must be filled in the inspector before play starts.
        foreach (GameObject part in PartList) // count how many item the tank have
        {
            if(part.CompareTag("WheelNormal"))
            {
                nbWheel++;
            }
        }
        foreach (GameObject part in PartList)
        {
            if (part.CompareTag("ReactorNormal"))
            {
                nbReactor++;
            }
        }
        Debug.Log(nbWheel);

    }

    bool canJump = true;
    int jumpTime = 2;

    // Update is called once per frame
    void Update()
    {
        if (GameOver)
        {
            // After game over, a restart is only accepted once the game-over sound has finished
            // playing.
            if (!GameOverScreen.GetComponent<AudioSource>().isPlaying && Input.GetKeyDown(KeyCode.Mouse0))
            {
                Application.LoadLevel(0);
            }
            return;
        }
        timer += Time.deltaTime; // increment the clock and display it
        Score.text = Mathf.RoundToInt(timer) + " sec";
        ScoreBas.text = Mathf.RoundToInt(timer) + " sec";
        ScoreHaut.text = Mathf.RoundToInt(timer) + " sec";
        // The order matters: Look turns toward the moveDirection that Move has just set, and
        // TankManager updates currSpeed for the next frame's Move.
        Move();
        Look();
        Aim();
        TankManager();
        
    }


    void Move() {
        rigidbody = GetComponent<Rigidbody>();

        // Normalizing gives diagonal input the same speed as straight input, so the horizontal
        // speed is always currSpeed or 0.
        moveDirection = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical")); // get the key els where in the script get the direction the tank should move
        moveDirection.Normalize();
        moveDirection *= currSpeed;

        if (Input.GetKeyDown(KeyCode.Space) && canJump) // if the player jump then call the jumpcoolodown cou par
        {
            // The jump force grows with the number of reactors, e.g. jumpSpeed 4 with 2 reactors
            // gives 4*7000*2 = 56000 upward. With no reactors the force is zero, but the cooldown
            // still starts.
            rigidbody.AddForce((Vector3.up) * jumpSpeed * 7000f*nbReactor ); // should depend how many reactor attach to the tank
            StartCoroutine(JumpCooldown());
        }

        // The current vertical velocity is kept so that gravity and the jump impulse are not
        // cancelled by the horizontal steering.
        rigidbody.velocity = new Vector3(moveDirection.x, rigidbody.velocity.y, moveDirection.z); // mouve the tank
    }


    IEnumerator JumpCooldown()
    {
        canJump = false;
        // canJump stays false for jumpTime (2) seconds, so Space presses during that time are
        // ignored.
        yield return new WaitForSeconds(jumpTime); // wait between each jump
        canJump = true;
    }


    void Look() {

        // A local variable that hides the field of the same name. With zero input it is zero, so
        // the tank keeps its last heading instead of snapping to a default rotation.
        Vector3 lookDirection = new Vector3(moveDirection.x, 0, moveDirection.z); // rotate the tank to for v le by another cou par ...
        if (lookDirection != Vector3.zero)
        {
            Quaternion rotation = Quaternion.LookRotation(lookDirection);
            // Lerp with deltaTime*5 covers about 5*deltaTime of the remaining turn each frame, so
            // the rotation eases in rather than being instant.
            transform.rotation = Quaternion.Lerp(transform.rotation, rotation, Time.deltaTime * 5f);
        }
    }


    void Shoot() // spawn an object of depending what the tank has with a certain speed and direction
    {
        Vector3 dir = lookDirection - transform.position;
        dir.Normalize();

        Quaternion rotation = Quaternion.LookRotation(dir);
        // The integer overload of Random.Range excludes the upper bound, so n is 0 or 1, giving
        // each shot a 50% chance to pick the item branch when items are held.
        float n = Random.Range(0, 2);// a chance to eject a part of an object that tank has
        if (n >= 1 && ItemList.Count > 0)
        {
            // The index is in 0..Count-1. An item that no longer has the "ObjectNormal" tag is
            // dropped from the list without being thrown.
            int nn = Mathf.RoundToInt(Random.Range(0, ItemList.Count));
            if (ItemList[nn].CompareTag("ObjectNormal"))
            {
                // A held item is moved to 1.2 units in front of the cannon and pushed forward and
                // up in the cannon's own frame. It is retagged "Object" so it can be collected
                // again.
                ItemList[nn].transform.position = Canon.transform.TransformPoint(Vector3.forward * 1.2f);
                ItemList[nn].GetComponent<Rigidbody>().AddForce(Canon.transform.TransformDirection(700 * Vector3.forward + Vector3.up * 200));
                ItemList[nn].tag = "Object";
            }
            ItemList.RemoveAt(nn);
        }
        else
        {
            int nn = Mathf.RoundToInt(Random.Range(0, PartList.Count));
            if (PartList[nn].CompareTag("WheelNormal"))
            {
                GameObject wheel = Instantiate(WheelObject, Canon.transform.TransformPoint(Vector3.forward * 1.2f), Quaternion.identity) as GameObject;
                wheel.GetComponent<Rigidbody>().AddForce(Canon.transform.TransformDirection(700 * Vector3.forward + Vector3.up * 200));
                // A shot-out wheel or reactor is hidden, not destroyed, and kept in its broken
                // list so a later pickup can reactivate that same object.
                BrokenWheelList.Add(PartList[nn]);
                PartList[nn].SetActive(false);
                nbWheel--;
            }
            else if (PartList[nn].CompareTag("ReactorNormal"))
            {
                GameObject reactor = Instantiate(ReactorObject, Canon.transform.TransformPoint(Vector3.forward * 1.2f), Quaternion.identity) as GameObject;
                reactor.GetComponent<Rigidbody>().AddForce(Canon.transform.TransformDirection(700 * Vector3.forward + Vector3.up * 200));
                BrokenReactorList.Add(PartList[nn]);
                PartList[nn].SetActive(false);
                nbReactor--;
            }
            else if (PartList[nn].CompareTag("CanonNormal"))
            {
                GameObject canon = Instantiate(CanonObject, Canon.transform.TransformPoint(Vector3.forward * 1f), Quaternion.identity) as GameObject;
                canon.GetComponent<Rigidbody>().AddForce(Canon.transform.TransformDirection(700 * Vector3.forward + Vector3.up * 200));
                PartList[nn].SetActive(false);
                // Losing the cannon hides the aim marker as well; the part is not kept in any
                // broken list, because pickup reactivates Canon directly.
                AimObect.SetActive(false);
            }
            
            PartList.RemoveAt(nn);
        }

        GetComponent<AudioSource>().clip = ShootSound;
        GetComponent<AudioSource>().Play();
    }

    void Aim()
    {
        // With the cannon gone there is no aiming and no shooting until a cannon is picked up
        // again.
        if (!Canon.activeSelf)
        {
            return;
        }
        Ray mouseRay = Camera.main.ScreenPointToRay(Input.mousePosition); // input from user where to aim
        RaycastHit hit;

        // The mask has every bit set except bit 7, so the mouse ray hits everything except objects
        // on layer 7.
        int layerMask = 1 << 7;
        layerMask = ~layerMask;
        if (Physics.Raycast(mouseRay, out hit, Mathf.Infinity,layerMask ))
        {
            AimObect.transform.position = new Vector3(hit.point.x, hit.point.y + 0.1f, hit.point.z); // make aim appear at the position of the hit

            AimObect.transform.rotation = Quaternion.FromToRotation(AimObect.transform.up, hit.normal) * AimObect.transform.rotation; // make the aim pointin the normal of the hit point
            // The look target is kept at the cannon's own height, so the cannon turns only around
            // the vertical axis toward the point under the mouse.
            Canon.transform.LookAt(new Vector3(hit.point.x, Canon.transform.position.y, hit.point.z));
            if (Input.GetButtonDown("Fire1"))
            {
                if (ItemList.Count > 0 || PartList.Count > 0)
                {
                    Shoot();
                }
            }
        }
    }

    void TankManager()
    {
        // For example, speed 3 with 4 wheels gives 12 units per second; with no wheels the tank
        // cannot drive.
        currSpeed = speed * nbWheel; // the speed is equals the speed multiply by how many wheel the tank has 
    }

    IEnumerator DamageManager() // when tank get attack
    {
        // With no parts left, this hit ends the game; the flashing below still runs afterwards.
        if (PartList.Count == 0)
        {
            GameOver = true;
            GameOverScreen.SetActive(true);
            GameOverScreen.GetComponent<AudioSource>().Play();
            EndScore.text = Mathf.RoundToInt(timer) + " sec";
        }
        if (PartList.Count > 0)
        { 
            int randomPart = Mathf.RoundToInt(Random.Range(0, PartList.Count)); // when collide chose with part to lose
            // The integer overload gives a whole-degree yaw from 0 to 358, so dropped parts fly
            // off in a random horizontal direction.
            float partRotation = Random.Range(0, 359);
            if (PartList[randomPart].CompareTag("WheelNormal"))
            {
                GameObject wheelObject = Instantiate(WheelObject, transform.TransformPoint(Vector3.up * 1.2f), Quaternion.identity) as GameObject;
                wheelObject.transform.eulerAngles = new Vector3(0, partRotation, 0);
                // The 300 forward push is in the spawned part's rotated frame, while the added
                // Vector3.up is a world-space vector of length 1.
                wheelObject.GetComponent<Rigidbody>().AddForce(wheelObject.transform.TransformDirection(Vector3.forward * 300)+Vector3.up);
                BrokenWheelList.Add(PartList[randomPart]);
                PartList[randomPart].SetActive(false);
                nbWheel--;
            }
            else if(PartList[randomPart].CompareTag("ReactorNormal"))
            {
                GameObject reactorObject = Instantiate(ReactorObject, transform.TransformPoint(Vector3.up * 1.2f), Quaternion.identity) as GameObject;
                reactorObject.transform.eulerAngles = new Vector3(0, partRotation, 0);
                reactorObject.GetComponent<Rigidbody>().AddForce(reactorObject.transform.TransformDirection(Vector3.forward * 300) + Vector3.up);
                BrokenReactorList.Add(PartList[randomPart]);
                PartList[randomPart].SetActive(false);
                nbReactor--;
            }
            else if (PartList[randomPart].CompareTag("CanonNormal")) // if one of the whell is the canon then the tank will lose its canon
            {
                GameObject canon = Instantiate(CanonObject, transform.TransformPoint(Vector3.up * 1.2f), Quaternion.identity) as GameObject;
                canon.transform.eulerAngles = new Vector3(0, partRotation, 0);
                canon.GetComponent<Rigidbody>().AddForce(canon.transform.TransformDirection(Vector3.forward * 300) + Vector3.up);
                PartList[randomPart].SetActive(false);
                AimObect.SetActive(false);
            }


            PartList.RemoveAt(randomPart);
        }

        // Five 0.2-second steps switch the texture off and on, so the immunity and flashing last
        // one second in total.
        Immune = true; // the tank will be immune during 1sec and will flash
        MainPart.GetComponent<Renderer>().material.mainTexture = null; 
        yield return new WaitForSeconds(0.2f);
        MainPart.GetComponent<Renderer>().material.mainTexture = MainPartTexture;
        yield return new WaitForSeconds(0.2f);
        MainPart.GetComponent<Renderer>().material.mainTexture = null;
        yield return new WaitForSeconds(0.2f);
        MainPart.GetComponent<Renderer>().material.mainTexture = MainPartTexture;
        yield return new WaitForSeconds(0.2f);
        MainPart.GetComponent<Renderer>().material.mainTexture = null;
        yield return new WaitForSeconds(0.2f);
        MainPart.GetComponent<Renderer>().material.mainTexture = MainPartTexture;
        Immune = false;
    }
    void OnTriggerEnter(Collider other) // define what hapen when the tank collide with objects and "Weapon   wheel   reactor    canon.." object spawn with the tank  so can be collected back
    {
        if (other.gameObject.CompareTag("Laser"))
        {
            GameObject Exp = Instantiate(Explosion, other.gameObject.transform.position, Quaternion.identity) as GameObject;
            // The explosion is parented to the tank so that it moves with it.
            Exp.transform.parent = this.transform;
            Destroy(other.gameObject);
            if (!Immune)
            {
                StartCoroutine(DamageManager());
            }      
        }

        if (other.gameObject.CompareTag("Object"))
        {
            ItemList.Add(other.gameObject);
            other.gameObject.tag = "ObjectNormal";
            // A collected item is placed just above and slightly behind the tank's center, inside
            // the tank's trigger.
            other.gameObject.transform.position = transform.TransformPoint(Vector3.up * 0.5f - Vector3.forward * 0.2f);
            GetComponent<AudioSource>().clip = CollectSound;
            GetComponent<AudioSource>().Play();
        }

        // A wheel pickup only counts when one is missing, and it restores the oldest broken wheel
        // first.
        if (other.gameObject.CompareTag("Wheel") && BrokenWheelList.Count > 0)
        {
            Destroy(other.gameObject);
            BrokenWheelList[0].SetActive(true);
            PartList.Add(BrokenWheelList[0]);
            BrokenWheelList.RemoveAt(0);
            nbWheel++;
        }

        if (other.gameObject.CompareTag("Reactor") && BrokenReactorList.Count > 0)
        {
            Destroy(other.gameObject);
            BrokenReactorList[0].SetActive(true);
            PartList.Add(BrokenReactorList[0]);
            BrokenReactorList.RemoveAt(0);
            nbReactor++;
        }
        if (other.gameObject.CompareTag("Canon"))
        {
            Destroy(other.gameObject);
            Canon.SetActive(true);
            PartList.Add(Canon);
            AimObect.SetActive(true);
        }
    }

    /// <summary>
    /// Objects leaving the tank's trigger are released from ItemList. Parts tagged as bullets
    /// become collectible ("Wheel", "Reactor", "Canon") only after they have left the trigger, so a
    /// part that spawns inside the tank is not picked up again at once.
    /// </summary>
    void OnTriggerExit(Collider other) // was created to not tkae an object collected..
    {
        if (other.gameObject.CompareTag("ObjectNormal"))
        {
            ItemList.Remove(other.gameObject);
            other.gameObject.tag = "Object";
        }
        if (other.gameObject.CompareTag("WheelBullet"))// make the tank able to collect back the part
        {
            other.gameObject.tag = "Wheel";
        }
        if (other.gameObject.CompareTag("ReactorBullet"))
        {
            other.gameObject.tag = "Reactor";
        }
        if (other.gameObject.CompareTag("CanonBullet"))
        {
            other.gameObject.tag = "Canon";
        }

    }
}
