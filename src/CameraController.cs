/*
 * Each frame, moves the object from the keyboard axes across the world X/Z plane, and moves it
 * along its own forward direction from the scroll wheel.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    public float speed = 10f;
    public float zoomSpeed = 200f;

    void Update()
    {
        float x = Input.GetAxis("Horizontal");
        float z = Input.GetAxis("Vertical");

        Vector3 move = new Vector3(x, 0f, z);

        // Space.World keeps panning level when the camera is tilted, and Time.deltaTime makes
        // speed a rate per second.
        transform.Translate(move * speed * Time.deltaTime, Space.World);

        float scroll = Input.GetAxis("Mouse ScrollWheel");

        transform.position += transform.forward * scroll * zoomSpeed * Time.deltaTime;
    }
}
