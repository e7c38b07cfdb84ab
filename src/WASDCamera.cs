/*
 * Moves and turns the attached object each frame from held keys: W/S along its forward axis, D/A
 * along its right axis, and the arrow keys change pitch and yaw.
 */
using UnityEngine;


public class WASDCamera : MonoBehaviour
{
    /// <summary>
    /// Units per second; multiplying by Time.deltaTime keeps movement independent of frame rate.
    /// </summary>
    public float LinearSpeed = 1;
    /// <summary>
    /// Degrees per second, e.g. 45 over a 0.02 s frame adds 0.9 degrees. Holding two opposite keys
    /// cancels out.
    /// </summary>
    public float AngularVelocity = 45;

    void Start()
    {

    }

    void Update()
    {
        if(Input.GetKey(KeyCode.W))
        {
            transform.position += transform.forward*LinearSpeed*Time.deltaTime;
        }
        if(Input.GetKey(KeyCode.S))
        {
            transform.position -= transform.forward*LinearSpeed*Time.deltaTime;
        }
        if(Input.GetKey(KeyCode.D))
        {
            transform.position += transform.right*LinearSpeed*Time.deltaTime;
        }
        if(Input.GetKey(KeyCode.A))
        {
            transform.position -= transform.right*LinearSpeed*Time.deltaTime;
        }

        if(Input.GetKey(KeyCode.DownArrow))
        {
            transform.eulerAngles += Vector3.right*AngularVelocity*Time.deltaTime;
        }
        if(Input.GetKey(KeyCode.UpArrow))
        {
            transform.eulerAngles -= Vector3.right*AngularVelocity*Time.deltaTime;
        }
        if(Input.GetKey(KeyCode.RightArrow))
        {
            transform.eulerAngles += Vector3.up*AngularVelocity*Time.deltaTime;
        }
        if(Input.GetKey(KeyCode.LeftArrow))
        {
            transform.eulerAngles -= Vector3.up*AngularVelocity*Time.deltaTime;
        }
    }
}
