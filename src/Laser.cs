/*
 * Moves the laser forward at Speed and removes it after 10 seconds. When it touches the ground it
 * spawns an explosion and a mark on the surface below.
 */
using UnityEngine;

public class Laser : MonoBehaviour {
    public GameObject Impact, Explosion;
    public float Speed;

	// Use this for initialization
	void Start () {
	    Destroy(gameObject, 10);
	}
	
	// Update is called once per frame
	void Update () {
	    transform.Translate(Vector3.forward * Speed * Time.deltaTime);
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Ground"))
        {
            Destroy(gameObject);
            Instantiate(Explosion, transform.position, Quaternion.identity);

            //Target
            RaycastHit hit;
            int layer = 128;
            // Inverting 128 gives a mask of every layer except the one that bit selects.
            layer = ~layer;
            
           if (Physics.Raycast(transform.position, transform.TransformDirection(Vector3.down), out hit, 10, layer))
           {
               GameObject impact = Instantiate(Impact, transform.position, Quaternion.identity) as GameObject;
               // Lifts the mark 0.01 above the hit point so it sits just off the surface, and
               // tilts it to match the surface normal.
               impact.transform.position = new Vector3(hit.point.x, hit.point.y + 0.01f, hit.point.z);
               impact.transform.rotation = Quaternion.FromToRotation(impact.transform.up, hit.normal) * impact.transform.rotation;
           }
        }
    }
}
