/*
 * Plays a clip picked at random from audioClipArray on this object's AudioSource. The int Range
 * excludes its upper bound, so every index is valid as long as the array is not empty.
 */
using UnityEngine;

public class PlayRandomSound : MonoBehaviour
{
    public AudioSource audioSource;
    public AudioClip[] audioClipArray;

    void Awake(){
        audioSource = GetComponent<AudioSource>();
    }
    
    void Start(){
    }
    
    void Update(){
        
    }

    public void playSound(){
        audioSource.clip = audioClipArray[Random.Range(0, audioClipArray.Length)];
        audioSource.PlayOneShot(audioSource.clip);
    }
}
