/*
 * Fades the visual child's alpha at half a unit per second, so an opaque mark lasts two seconds,
 * then destroys the whole object.
 */
using UnityEngine;

public class Impact : MonoBehaviour {
    public GameObject visual;

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	    float alpha = visual.GetComponent<Renderer>().material.color.a;
        alpha = Mathf.MoveTowards(alpha, 0, Time.deltaTime * 0.5f);
        visual.GetComponent<Renderer>().material.color = new Color(visual.GetComponent<Renderer>().material.color.r, visual.GetComponent<Renderer>().material.color.g, visual.GetComponent<Renderer>().material.color.b, alpha);

        if (alpha == 0)
        {
            Destroy(gameObject);
        }
	}
}
