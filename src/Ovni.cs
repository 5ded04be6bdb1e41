/*
 * Drives an enemy ship that heads toward the object named Tank, hovering above the ground and
 * firing lasers when close. Update picks shooting or moving by distance each frame, and both can
 * happen in the same frame. Trigger contacts with tagged objects cost life according to the tag.
 * The ship explodes when life reaches zero, and otherwise its texture flashes briefly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Ovni : MonoBehaviour {
    public GameObject MainPart;
    public Texture MainTexture;
    private bool Immune;
    public int life = 4;
    public GameObject Explosion;
    public GameObject Laser;

    public float Speed = 3, hoverHeight = 5, shootDistance = 20, minDistance = 10, reloadTime = 0.5f;
    private float reload;

    GameObject TankObject;
    Rigidbody rigidbody;

	// Use this for initialization
	void Start () {
        Immune = false;
        TankObject = GameObject.Find("Tank");
	}
	
	// Update is called once per frame
	void Update () {
        if (Tank.GameOver) return;

        if(Vector3.Distance(TankObject.transform.position, transform.position) <= shootDistance)
        {
            Shoot();
        }

        // Between minDistance and shootDistance the ship both closes in and shoots, while inside
        // minDistance it stops calling Move.
        if(Vector3.Distance(TankObject.transform.position,transform.position)>=minDistance)
        {
            Move();
        }
	}

    private void Move()
    {
        rigidbody = GetComponent<Rigidbody>();
        Vector3 direction = TankObject.transform.position - transform.position;
        direction.Normalize();

        direction *= Speed;
        // Vertical velocity is zeroed because height is set by the raycast easing below.
        rigidbody.velocity = new Vector3(direction.x, 0, direction.z);
        

        RaycastHit hit;
        int layer = 128;
        layer = ~layer;

        if(Physics.Raycast(transform.position, Vector3.down, out hit,Mathf.Infinity, layer))
        {
            Debug.Log(hit.collider.gameObject.name);
            float height = transform.position.y;

            // Closes the fraction 2*deltaTime of the gap to hoverHeight above the ground point
            // under the ship.
            height = Mathf.Lerp(height, hit.point.y + hoverHeight, Time.deltaTime * 2);
            transform.position = new Vector3(transform.position.x, height, transform.position.z);                
        }
    }

    private void Shoot()
    {
        // reload starts at 0 and only grows while Shoot runs, so the first laser comes reloadTime
        // after entering range, and a reloadTime of 0.5 gives about two shots a second.
        if (reload >= reloadTime)
        {
            GameObject laser = Instantiate(Laser, transform.position, Quaternion.identity) as GameObject;
            laser.transform.LookAt(TankObject.transform);
            reload = 0;
        }        
        reload += Time.deltaTime;
    }

    IEnumerator Damage()
    {
        Immune = true;
        // Removing the texture for 0.2 seconds makes each hit show as a flash.
        MainPart.GetComponent<Renderer>().material.mainTexture = null;
        yield return new WaitForSeconds(0.2f);
        MainPart.GetComponent<Renderer>().material.mainTexture = MainTexture;
        Immune = false;
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Object"))
        {
            life--;
            if (life <= 0)
            {
                Instantiate(Explosion, transform.position, Quaternion.identity);
                Destroy(gameObject);
            }
            else
            {
                StartCoroutine(Damage());
            }
        }

        if (other.gameObject.CompareTag("Reactor") || other.gameObject.CompareTag("Wheel"))
        {
            // Reactor and Wheel hits cost 2 life each, so a ship at 4 goes 4 to 2 to 0 and dies on
            // the second such hit.
            life -= 2;

            if (life <= 0)
            {
                Instantiate(Explosion, transform.position, Quaternion.identity);
                Destroy(gameObject);
            }
            else
            {
                StartCoroutine(Damage());
            }
        }

        if (other.gameObject.CompareTag("Canon"))
        {
            // Costs 4 life, which destroys a ship at 4 life or less in one hit.
            life -= 4;

            if (life <= 0)
            {
                Instantiate(Explosion, transform.position, Quaternion.identity);
                Destroy(gameObject);
            }
            else
            {
                StartCoroutine(Damage());
            }
        }
    }
}
