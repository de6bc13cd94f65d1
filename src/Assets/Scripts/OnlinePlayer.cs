/*
 * Drives another player's frog from values set on it from outside: position, username and
 * chatMessage. Each frame it glides toward the latest position and turns to face the gap that
 * remains. It passes that gap's squared length to the animator as Speed and shows the username.
 * Physics steps drop ripples, less often while idle. showNewMessage and triggerTongue are public
 * entry points that play a sound and show chat text, or fire the tongue.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class OnlinePlayer : MonoBehaviour
{
    public string username;
    public string uid;
    public Vector3 position;
    public GameObject soundObject;
    public GameObject usernameTextBox;
    public GameObject rippleObject;
    public GameObject tongueObject;

    private Tongue tongueScript;
    private PlayRandomSound soundObjectScript;

    public string chatMessage;
    public GameObject chatTextBox;
    private TextMeshProUGUI chatTextScript;

    private TextMeshProUGUI usernameTextScript;
    public Animator animator;
    
    public float moveSpeed = 70f;
    private Vector2 movementVector;
    private int idleRippleCounter = 120;
    private int runningRippleCounter = 40;

    // Start is called before the first frame update
    void Start()
    {
        // The object starts exactly at the position assigned before Start, so gliding begins from
        // there.
        transform.position = position;
        // The sound player is looked up by the object name "RandomSound", which replaces any value
        // set in the inspector.
        soundObject = GameObject.Find("RandomSound");
        chatTextScript = chatTextBox.GetComponent<TextMeshProUGUI>();
        usernameTextScript = usernameTextBox.GetComponent<TextMeshProUGUI>();
        soundObjectScript = soundObject.GetComponent<PlayRandomSound>();
        tongueScript = tongueObject.GetComponent<Tongue>();
    }

    // Update is called once per frame
    void Update()
    {
        //Used to interpolate to specified position smoothly so that it looks like the frog object is actually moving rather than teleporting
        float step = moveSpeed * Time.deltaTime;
        // MoveTowards never overshoots. At moveSpeed 70 and a 0.016 s frame, the frog moves at
        // most 1.12 units and stops exactly on position.
        transform.position = Vector3.MoveTowards(transform.position,position, step);

        // movementVector is the gap still left after this frame's move. It reaches zero once the
        // frog arrives, which sets Speed to 0 and switches the ripples to the idle rate.
        calculateVector();
        //Rotate sprite element based off current movement vector
        rotateOnlinePlayerSprite(movementVector);
        animator.SetFloat("Speed",movementVector.sqrMagnitude);
        //Update online player username object to specified username string based off message received from server
        if(username != ""){
            setUsernameText();
        }
    }

    void FixedUpdate(){
        // Ripples appear every 121 physics steps while idle and every 41 while moving. Each
        // counter keeps its count while the other state is active.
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
    }

    public void setUsernameText(){
        usernameTextScript.text = username;
    }

    public void showNewMessage(){
        soundObjectScript.playSound();
        chatTextScript.text = chatMessage;
    }

    public void triggerTongue(){
        Debug.Log("Online script from " + username);
        tongueScript.triggerTongue();
    }

    void calculateVector(){
        movementVector = (position - transform.position);
    }

    void rotateOnlinePlayerSprite(Vector2 movementVector)
    {
        // Branches are checked in order and the first match wins, so a gap of (0.5, 5) takes the
        // upward branch. A gap that matches no branch, such as (1, 5), leaves the rotation
        // unchanged.
        if(!(movementVector.x == 0 & movementVector.y == 0)){
            //Rotate to face movement direction
            if(movementVector.x > -1 & movementVector.x < 1 & movementVector.y > 0){
                transform.rotation = Quaternion.Euler(0f, 0f, 360f);  
            }else if(movementVector.x < 0 & movementVector.y > -1 & movementVector.y < 1){
                transform.rotation = Quaternion.Euler(0f, 0f, -270f);
            }else if(movementVector.x > 0 & movementVector.y > -1 & movementVector.y < 1){
                transform.rotation = Quaternion.Euler(0f, 0f, -90f);
            }else if(movementVector.x > -1 & movementVector.x < 1 & movementVector.y < 1){
                transform.rotation = Quaternion.Euler(0f, 0f, 180f);  
            }else if(movementVector.x > 1 & movementVector.y > 1){
                transform.rotation = Quaternion.Euler(0f, 0f, -45f);  
            }else if(movementVector.x > 1 & movementVector.y < 1){
                transform.rotation = Quaternion.Euler(0f, 0f, -135f);  
            }else if(movementVector.x < 0 & movementVector.y < 0){
                transform.rotation = Quaternion.Euler(0f, 0f, -225f);
            }else if(movementVector.x < 0 & movementVector.y > 0){
                transform.rotation = Quaternion.Euler(0f, 0f, -315f);  
            }
        }
    }
}
