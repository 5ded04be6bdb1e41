/*
 * Fades the object's material alpha and grows its scale each frame, then destroys the object once
 * it is fully transparent.
 */
using UnityEngine;

public class Explosion : MonoBehaviour {

	// Use this for initialization
	void Start () {
	   
	}
	
	// Update is called once per frame
	void Update () {
	    float alpha = gameObject.GetComponent<Renderer>().material.color.a;
        // Alpha falls by one unit per second, so an opaque explosion lasts one second, and
        // MoveTowards lands exactly on 0 so the equality check below is reached.
        alpha = Mathf.MoveTowards(alpha, 0, Time.deltaTime);
        gameObject.GetComponent<Renderer>().material.color = new Color(gameObject.GetComponent<Renderer>().material.color.r, gameObject.GetComponent<Renderer>().material.color.g, gameObject.GetComponent<Renderer>().material.color.b, alpha);
                
        transform.localScale = Vector3.MoveTowards(transform.localScale, transform.localScale * 10, Time.deltaTime * 10);

        if (alpha == 0)
        {
            Destroy(gameObject);
        }
	}
}
