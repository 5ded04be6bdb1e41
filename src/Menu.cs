/*
 * Moves from the title screen to the tutorial to the loading screen on mouse clicks, and loads
 * scene index 1 at the end.
 */
using UnityEngine;

public class Menu : MonoBehaviour {
    public GameObject TitleScreen, TutoScreen, LoadingScreen;

	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
        // A click only counts once the current screen's audio has stopped playing, so a screen
        // can't be clicked past while its sound plays.
        if (!TitleScreen.GetComponent<AudioSource>().isPlaying && TitleScreen.activeSelf && Input.GetKeyDown(KeyCode.Mouse0))
        {
            TitleScreen.SetActive(false);
            TutoScreen.SetActive(true);

            TutoScreen.GetComponent<AudioSource>().Play();
        }

        if (!TutoScreen.GetComponent<AudioSource>().isPlaying && TutoScreen.activeSelf && Input.GetKeyDown(KeyCode.Mouse0))
        {
            TutoScreen.SetActive(false);
            LoadingScreen.SetActive(true);
            Application.LoadLevel(1);
        }
	}
}
