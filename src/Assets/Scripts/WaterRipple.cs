using UnityEngine;

public class WaterRipple : MonoBehaviour
{
    public GameObject thisObject;
    private bool destroy;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Destruction waits for the next Update after destroyObject. It targets thisObject, which
        // need not be the object holding this script.
        if(destroy == true)
        {
            Destroy(thisObject);
        }
    }

    public void destroyObject()
    {
        destroy = true;
    }
}
