using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Banners : MonoBehaviour {
    public GameObject[] BannerArray;
    public AudioClip[] SoundArray;
    public GameObject Banner;

    private int random;
    private int lastBanner;      

	// Use this for initialization
	void Start () {
        StartCoroutine(BannersManager());
	}
	
	// Update is called once per frame
	void Update () {
	    
	}

    IEnumerator BannersManager()
    {
        while (true)
        {
            // Waits 20 seconds before every banner, so the first one shows 20 seconds after Start.
            yield return new WaitForSeconds(20);
            // Rerolls until the pick differs from the last banner, so the same banner never plays
            // twice in a row, unless there is only one banner.
            while (random == lastBanner && BannerArray.Length > 1)
            {
                random = Mathf.RoundToInt(Random.Range(0, BannerArray.Length));
                yield return null;
            }

            Banner.SetActive(true);
            Banner.GetComponent<Image>().sprite = BannerArray[random].GetComponent<SpriteRenderer>().sprite;
            Banner.GetComponent<AudioSource>().clip = SoundArray[random];
            Banner.GetComponent<AudioSource>().Play();

            lastBanner = random;

            // The banner stays up for exactly the length of its sound clip.
            yield return new WaitForSeconds(Banner.GetComponent<AudioSource>().clip.length);
            Banner.SetActive(false);
        }
    }
}
