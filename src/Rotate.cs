/*
 * Spins this object about its local z axis at speed degrees per second, independent of frame rate.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float speed = 55.0f;
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        this.transform.Rotate(new Vector3(0, 0, speed * Time.deltaTime));
    }
}
