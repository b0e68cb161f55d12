using UnityEngine;

public class Roll : MonoBehaviour
{
    public float rate = 10;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Degrees per second about the local z axis; scaling by Time.deltaTime makes the speed
        // independent of frame rate.
        transform.Rotate(new Vector3(0, 0, rate * Time.deltaTime));
    }
}
