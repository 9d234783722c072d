// Attach this script as a parent of the camera
using UnityEngine;

[AddComponentMenu("Camera-Control/Mouse Orbit")]
public class OrbitCam : MonoBehaviour
{
    public float distance = 10f;
    public Transform target;
    float x = 0.0f;
    public float xSpeed = 250.0f;
    public float ySpeed = 120.0f;
    float y = 0.0f;
    public int yMaxLimit = 80;
    public int yMinLimit = -20;

    /// <summary>
    /// Wraps at most one turn of 360 before clamping. For example, angle 100 with limits -20..80
    /// returns 80.
    /// </summary>
    static public float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
            angle += 360;
        if (angle > 360)
            angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }

    public void LateUpdate()
    {
        if (target != null)
        {
            // Mouse deltas are scaled by speed and a fixed 0.02 factor, not by deltaTime.
            x += Input.GetAxis("Mouse X") * xSpeed * 0.02f;
            y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;

            y = ClampAngle(y, yMinLimit, yMaxLimit);
            Quaternion rotation = Quaternion.Euler(y, x, 0);
            // Rotating (0,0,-distance) places the camera distance units behind the target, on the
            // side the rotation faces away from, looking at it.
            Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
            transform.rotation = rotation;
            transform.position = position;
        }
    }

    public void Start()
    {
        // Seeds yaw and pitch from the current orientation. A pitch outside yMinLimit..yMaxLimit
        // is clamped on the first LateUpdate.
        Vector3 angles = transform.eulerAngles;
        x = angles.y;
        y = angles.x;

        // Make the rigid body not change rotation
        if (GetComponent<Rigidbody>() != null)
            GetComponent<Rigidbody>().freezeRotation = true;
    }
}
