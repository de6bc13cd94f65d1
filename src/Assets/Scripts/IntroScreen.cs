/*
 * Shows the intro screen for twelve seconds of physics time, then hides it and its camera and
 * switches to the menu camera.
 */
using UnityEngine;
using UnityEngine.Video;

public class IntroScreen : MonoBehaviour
{
    public GameObject introCamera;
    public GameObject introScreen;
    public GameObject menuCamera;
    public VideoPlayer videoPlayer;

    private float timer = 12f;
    private bool hasTriggered = false;

    void Start(){

    }

    void Update(){

    }

	void FixedUpdate()
	{
        if(!hasTriggered){
            timer -= Time.fixedDeltaTime;
        
            if (timer < 0f){
                finishIntro();
                // hasTriggered stops the countdown after the first switch. finishIntro is public,
                // so it can also be called directly.
                hasTriggered = true;
            }    
        }
    }

    public void finishIntro(){
        introScreen.SetActive(false);
        introCamera.SetActive(false);
        menuCamera.SetActive(true);
    }

}
