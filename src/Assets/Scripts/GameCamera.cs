/*
 * Makes the camera follow the player at an offset taken two seconds after Start. Inside two x
 * ranges, with the player above y 3600, it holds the camera's height at 3600 while still tracking
 * x and z.
 */
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public GameObject cameraObject;
    public GameObject player;
    private Vector3 offset;

    void Start(){
        cameraObject.SetActive(false);
        // Until calculateOffset runs, offset is the zero vector, so Update places the camera
        // exactly on the player during those two seconds.
        Invoke("calculateOffset",2f);
    }

    void calculateOffset(){
        offset = (transform.position - player.transform.position);
        // Subtracting 300 moves the camera further along negative z than it was when the offset
        // was captured.
        offset.z = offset.z - 300f;
    }

    void Update(){
        if(player.transform.position.x > -1700f & player.transform.position.x < 930f & player.transform.position.y > 3600f){
            float newZ = player.transform.position.z + offset.z;

            transform.position = new Vector3(player.transform.position.x, 3600f, newZ);
        }else if(player.transform.position.x > 2800f & player.transform.position.x < 5963f & player.transform.position.y > 3600f){
            float newZ = player.transform.position.z + offset.z;

            transform.position = new Vector3(player.transform.position.x, 3600f, newZ);
        }else{
            transform.position = (player.transform.position + offset);
        }
    }
}
