/*
 * Points toward another player and shows their username. Both fade in, stay at full opacity for a
 * countdown of frames, then fade out. pointToPlayer sets the text and direction and starts the
 * cycle, and Update drives the fade and the countdown each frame.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class MessagePointer : MonoBehaviour
{
    public GameObject usernameObject;
    public GameObject pointerLayer;
    public SpriteRenderer spriteRenderer;

    private TextMeshProUGUI usernameText;
    private bool isVisible = false;
    private float opacity = 0;
    private int countdownTimer = 400;

    void Start(){
        usernameText = usernameObject.GetComponent<TextMeshProUGUI>();
    }
    // Update is called once per frame
    void Update(){
        if(isVisible){
            if (opacity < 1f){
                // Opacity changes by 0.05 per frame, so a fade takes about 20 frames.
                opacity += 0.05f;
                spriteRenderer.color = new Color(1f,1f,1f,opacity);
                usernameText.color = new Color(1f,1f,1f,opacity);
            }else if(opacity >= 1f){
                if(countdownTimer > 0){
                    countdownTimer--;
                }else if(countdownTimer == 0){
                    isVisible = false;
                    // The first hold lasts 400 frames. The counter is then reset to 150, so every
                    // later hold is shorter.
                    countdownTimer = 150;
                }
            }
        }else if(!isVisible & opacity > 0){
            opacity -= 0.05f;
            spriteRenderer.color = new Color(1f,1f,1f,opacity);
            usernameText.color = new Color(1f,1f,1f,opacity);
        }
    }

    public void pointToPlayer(Vector2 playerPosition, string username){
        usernameText.text = username;
        pointerLayer.transform.LookAt(new Vector3(playerPosition.x,playerPosition.y,-324f),Vector3.forward);
        isVisible = true;
    }

}
