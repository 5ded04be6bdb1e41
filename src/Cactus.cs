using UnityEngine;
using System.Collections.Generic;

public class Cactus : MonoBehaviour {
	
	public List<GameObject> CactusList;
	private bool done = false;

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	/// <summary>
	/// Scatters the pieces only once, on the first touch by anything not tagged Ground.
	/// </summary>
	void OnTriggerEnter(Collider other) {

		if (done) 
		{
			return;
		}
		//explodeCactus
		if(!other.gameObject.CompareTag("Ground"))//explode when collide with anything but the ground
		{
			foreach (GameObject piece in CactusList)
			{
				piece.GetComponent<Rigidbody>().isKinematic = false;
				// Tagged Object so the tank can collect the pieces.
				piece.tag = "Object";
			}
			done = true;
		}
	}
}
