using UnityEngine;

public class showcasecam : MonoBehaviour
{
    public Transform rotationPoint;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Orbits the pivot at 20 degrees per second around world up, independent of frame rate.
        transform.RotateAround(rotationPoint.position, Vector3.up, 20 * Time.deltaTime);
        
    }
}
