// Stand-in for the UFPS first-person asset: the cursor lock and the mouse look that turns its object.
using UnityEngine;

public static class vp_Utility
{
    public static bool LockCursor
    {
        get { return Cursor.lockState == CursorLockMode.Locked; }
        set { Cursor.lockState = value ? CursorLockMode.Locked : CursorLockMode.None; }
    }
}

public class vp_FPInput : MonoBehaviour
{
    public Vector2 MouseLookSensitivity = new Vector2(5, 5);
    float yaw, pitch;

    void Update()
    {
        yaw += Input.GetAxis("Mouse X") * MouseLookSensitivity.x;
        pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * MouseLookSensitivity.y, -90, 90);
        transform.rotation = Quaternion.AngleAxis(yaw, Vector3.up) * Quaternion.AngleAxis(pitch, Vector3.right);
    }
}
