/*
 * Spawns a ripple at the lily pad's position on the frame after any 2D collider enters its
 * trigger.
 */
using UnityEngine;

public class LilyPad : MonoBehaviour
{
    public GameObject rippleObject;
    private bool triggerRipple;

    void Start(){
        triggerRipple = false;
    }

    void Update(){
        if(triggerRipple){
            Instantiate(rippleObject,transform.position, Quaternion.identity);
            triggerRipple = false;
        }
    }

    void OnTriggerEnter2D (Collider2D other){
        triggerRipple = true;
    }
}
