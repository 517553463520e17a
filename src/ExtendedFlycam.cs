/*
 * A free-flying camera controller. Each frame, mouse movement adds to yaw and pitch, the Vertical
 * and Horizontal axes move the object along its own forward and right directions, Q and E move it
 * down and up, and End toggles the cursor between locked and free. Holding Shift multiplies
 * movement speed by fastMoveFactor. Otherwise Control multiplies it by slowMoveFactor, and Shift
 * wins when both are held. Start locks the cursor.
 */
using UnityEngine;

// Hold Shift for faster movement
// End to toggle cursor lock (recapture)
public sealed class ExtendedFlycam : MonoBehaviour
{
    private float rotationX = 0.0f;
    private float rotationY = 0.0f;

    /// <summary>
    /// Multiplier applied to the mouse axis values together with Time.deltaTime.
    /// </summary>
    public float cameraSensitivity = 90;
    public float climbSpeed = 4;
    public float normalMoveSpeed = 10;
    public float slowMoveFactor = 0.25f;
    public float fastMoveFactor = 3;

    void Start ()
    {
        Cursor.lockState = CursorLockMode.Locked;
    }

    void Update ()
    {
        rotationX += Input.GetAxis("Mouse X") * cameraSensitivity * Time.deltaTime;
        rotationY += Input.GetAxis("Mouse Y") * cameraSensitivity * Time.deltaTime;
        // Pitch is clamped to straight up or straight down, so the view never flips over.
        rotationY = Mathf.Clamp (rotationY, -90, 90);
           
        // Rotation is rebuilt from the summed angles each frame: yaw about up first, then pitch
        // about the resulting local left axis. This leaves no roll.
        transform.localRotation = Quaternion.AngleAxis(rotationX, Vector3.up);
        transform.localRotation *= Quaternion.AngleAxis(rotationY, Vector3.left);

        if (Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift)) {
            // Example: with the defaults 10 and 3, full forward input moves 30 units per second.
            transform.position += transform.forward * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
            transform.position += transform.right * (normalMoveSpeed * fastMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
        }
        else if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl)) {
            transform.position += transform.forward * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Vertical") * Time.deltaTime;
            transform.position += transform.right * (normalMoveSpeed * slowMoveFactor) * Input.GetAxis("Horizontal") * Time.deltaTime;
        }
        else {
            transform.position += transform.forward * normalMoveSpeed * Input.GetAxis("Vertical") * Time.deltaTime;
            transform.position += transform.right * normalMoveSpeed * Input.GetAxis("Horizontal") * Time.deltaTime;
        }

        // Climbing uses climbSpeed alone, so the Shift and Control multipliers don't affect it.
        if (Input.GetKey (KeyCode.Q)) {transform.position -= transform.up * climbSpeed * Time.deltaTime;}
        if (Input.GetKey (KeyCode.E)) {transform.position += transform.up * climbSpeed * Time.deltaTime;}

        if (Input.GetKeyDown (KeyCode.End)) {
            // Any state other than None, Locked or Confined, switches to None; None switches back
            // to Locked.
            Cursor.lockState = Cursor.lockState == CursorLockMode.None ? CursorLockMode.Locked : CursorLockMode.None;
            Debug.Log("ExtendedFlyCam: Key 'End' pressed. Cursor lock has been toggled.");
        }
    }
}
