/*
 * Controls the local frog. It reads axis input and Space for the tongue, moves the Rigidbody2D in
 * physics steps, turns the sprite toward the input and drops ripples. It reports position and
 * tongue use to ServerConnect. T opens a chat box that freezes movement until Escape cancels or
 * Return sends. In two high regions it tilts the game camera and fades the soundtrack, and it
 * restores both elsewhere.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    public Rigidbody2D rigidbody;
    public GameObject onlineGameStatus;
    public GameObject gameCamera;
    public GameObject chatInput;
    public GameObject chatPrompt;
    public GameObject soundtrackObject;
    public GameObject tongueObject;
    public GameObject startMenuCamera;
    public GameObject playerMessage;
    public GameObject soundObject;
    public GameObject rippleObject;
    
    private Tongue tongueScript;
    private AudioSource soundtrackAudio;
    private PlayRandomSound soundObjectScript;
    private ServerConnect GameStatusScript;
    private TMP_InputField InputTextField;
    private TextMeshProUGUI MessageTextField;
    private bool chatBoxActive = false;
    private Vector2 movementVector;
    private Vector2 position;

    public Animator animator;
    public float moveSpeed = 1f;
    private int idleRippleCounter = 120;
    private int runningRippleCounter = 40;

    void Start()
    {
        //Set game camera position to player
        Vector3 pos = transform.position;
        // The game camera is placed over the player at z -125 before the other references are
        // fetched.
        Vector3 gameCam = new Vector3(pos.x,pos.y,-125f);
        gameCamera.transform.position = gameCam;

        //Script variables to connect to GameObjects
        GameStatusScript = onlineGameStatus.GetComponent<ServerConnect>();
        InputTextField = chatInput.GetComponent<TMP_InputField>();
        MessageTextField = playerMessage.GetComponent<TextMeshProUGUI>();
        soundObjectScript = soundObject.GetComponent<PlayRandomSound>();
        soundtrackAudio = soundtrackObject.GetComponent<AudioSource>();
        tongueScript = tongueObject.GetComponent<Tongue>();
    }

    // Update is called once per frame
    void Update()
    {
        //Used to check if chat box needs to be active or not. If so player can't move until chat box is closed
        if(!chatBoxActive){
            // Keyboard axes give -1, 0 or 1, which RotateSprite's exact comparisons expect. Chat
            // opens only while movementVector is zero, so skipping this read during chat keeps the
            // frog still.
            movementVector.x = Input.GetAxisRaw("Horizontal");
            movementVector.y = Input.GetAxisRaw("Vertical");
            if(Input.GetKeyUp(KeyCode.Space)){
                tongueScript.triggerTongue();
                GameStatusScript.emitTongue();
            }
        }

        //Update Player position. Player Sprite will only change if horizontal or vertical axis are pressed
        if(Input.GetAxisRaw("Horizontal") != 0 | Input.GetAxisRaw("Vertical") != 0){
            GameStatusScript.updatePlayerPosition();
        }

        //Pass vectors to animator controller
        animator.SetFloat("Horizontal", movementVector.x);
        animator.SetFloat("Vertical", movementVector.y);
        animator.SetFloat("Speed", movementVector.sqrMagnitude);

        //Open chat box if the player is standing still
        if(Input.GetKeyUp(KeyCode.T) & !startMenuCamera.activeSelf & movementVector.sqrMagnitude == 0 ){
            chatBoxActive = true;
            chatInput.SetActive(true);
            chatPrompt.SetActive(false);
            InputTextField.ActivateInputField();
        }

        if(chatBoxActive){
            if(Input.GetKeyUp(KeyCode.Escape)){
                InputTextField.text = "";
                chatBoxActive = false;
                chatInput.SetActive(false);
                chatPrompt.SetActive(true);
            }else if(Input.GetKeyUp(KeyCode.Return) && InputTextField.text != ""){
                soundObjectScript.playSound();
                GameStatusScript.sendMessage(InputTextField.text);
                MessageTextField.text = InputTextField.text;
                InputTextField.text = "";
                chatBoxActive = false;
                chatInput.SetActive(false);
                chatPrompt.SetActive(true);
            }
        }

    }

    void FixedUpdate(){
        //Move Player
        rigidbody.MovePosition(rigidbody.position + movementVector.normalized*moveSpeed*Time.fixedDeltaTime);
        //If keys are pressed rotate sprite
        RotateSprite();
        
        //Logic for ripple effect
        if(movementVector.sqrMagnitude == 0){
            if(idleRippleCounter > 0){
                idleRippleCounter--;
            }
            else{
                Instantiate(rippleObject,transform.position, Quaternion.identity);
                idleRippleCounter = 120;
            }
        } else {
            if(runningRippleCounter > 0){
                runningRippleCounter--;
            }
            else{
                Instantiate(rippleObject,transform.position, Quaternion.identity);
                runningRippleCounter = 40;
            }
        }

        //If player is on the tree then rotate the game camera then fade out the soundtrack sound
        if(transform.position.x > -1700f & transform.position.x < 930f & transform.position.y > 3600){
            // Angles are reported in the range 0 to 360. Tilting at -0.5 from 0 therefore wraps to
            // 359.5, and the camera keeps turning for 150 steps until it reaches 285. The volume
            // drops only while the camera is still turning.
            if(gameCamera.transform.rotation.eulerAngles.x > 285f | gameCamera.transform.rotation.eulerAngles.x > -1f & gameCamera.transform.rotation.eulerAngles.x < 3f){
                gameCamera.transform.Rotate(-0.5f,0,0);
                if(soundtrackAudio.volume > 0){
                    soundtrackAudio.volume -= 0.1f;
                }
            }
            
        }else if(transform.position.x > 2800f & transform.position.x < 5963f & transform.position.y > 3400){
            if(gameCamera.transform.rotation.eulerAngles.x > 285f | gameCamera.transform.rotation.eulerAngles.x > -1f & gameCamera.transform.rotation.eulerAngles.x < 3f){
                gameCamera.transform.Rotate(-0.5f,0,0);
                if(soundtrackAudio.volume > 0){
                    soundtrackAudio.volume -= 0.1f;
                }
            }

        }else{
            // The camera turns back 1 degree per step while its x angle is in (240, 360]. From 285
            // it takes 75 steps to reach 360, which is reported as 0, and that ends the range.
            if(gameCamera.transform.rotation.eulerAngles.x <= 360 & gameCamera.transform.rotation.eulerAngles.x > 240f ){
                gameCamera.transform.Rotate(1f,0f,0f);
            }
            // Volume rises by 0.1 per step, so a fade-in from 0 takes about five steps.
            if(soundtrackAudio.volume < 0.5){
                soundtrackAudio.volume += 0.1f;
            }
        }
    }

    private void RotateSprite()
    {
        // Only exact -1, 0 or 1 components match, so a zero vector keeps the last facing. The
        // angles go clockwise in 45-degree steps, starting with up at 360.
        if((1 == movementVector.x) & (1 == movementVector.y)){
            transform.rotation = Quaternion.Euler(0f, 0f, -45f);   
        }else if((1 == movementVector.x) & (0 == movementVector.y)){
            transform.rotation = Quaternion.Euler(0f, 0f, -90f);   
        }else if((1 == movementVector.x) & (-1 == movementVector.y)){
            transform.rotation = Quaternion.Euler(0f, 0f, -135f);   
        }else if((0 == movementVector.x) & (-1 == movementVector.y)){
            transform.rotation = Quaternion.Euler(0f, 0f, 180f);   
        }else if((-1 == movementVector.x) & (-1 == movementVector.y)){
            transform.rotation = Quaternion.Euler(0f, 0f, -225f);   
        }else if((-1 == movementVector.x) & (0 == movementVector.y)){
            transform.rotation = Quaternion.Euler(0f, 0f, -270f);   
        }else if((-1 == movementVector.x) & (1 == movementVector.y)){
            transform.rotation = Quaternion.Euler(0f, 0f, -315f);   
        }else if((0 == movementVector.x) & (1 == movementVector.y)){
            transform.rotation = Quaternion.Euler(0f, 0f, 360f);   
        }
    }

    public Vector2 getPosition(){
        // The Vector3 position converts implicitly to a Vector2, which drops z.
        return transform.position;
    }

}
