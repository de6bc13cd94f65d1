using UnityEngine;

public class Tongue : MonoBehaviour
{
    public Animator animator;
    public AudioSource audio;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// This plays the "Tongue" animator state and its sound together. stopAnimation switches back
    /// to "TongueIdle".
    /// </summary>
    public void triggerTongue()
    {
        animator.Play("Tongue");
        audio.Play();
    }

    public void stopAnimation()
    {
        animator.Play("TongueIdle");
    }
}
