/*
 * Spawns the Ovni prefab at random positions 20 units up until Tank.GameOver is set, waiting a
 * little less between each spawn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AlienManager : MonoBehaviour {
   public GameObject Ovni;
   private float delay = 10;
   public float  maxDelay = 4, minDelay = 1;

	// Use this for initialization
	void Start () {
        delay = maxDelay;

        StartCoroutine(Spawn());
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    IEnumerator Spawn()
    {
        while(!Tank.GameOver)
        {
            yield return new WaitForSeconds(delay);
            // Checked again after the wait so that nothing spawns if the game ended during the
            // delay.
            if (Tank.GameOver) yield break;
            Instantiate(Ovni, new Vector3(UnityEngine.Random.Range(-25, 25), 20, UnityEngine.Random.Range(-25, 25)), Quaternion.identity);

            // Starting from maxDelay 4, twelve steps of 0.25 bring the delay down to minDelay 1,
            // and it stays there.
            if(delay>minDelay)
                delay -= 0.25f;
        }
        
    }
}
