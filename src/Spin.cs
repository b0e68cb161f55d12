using UnityEngine;

public class Spin : MonoBehaviour
{
    public float rate = 10;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Degrees per second about the local y axis, independent of frame rate.
        transform.Rotate(new Vector3(0,rate * Time.deltaTime,0));
    }
}
