/*
 * Scales camera look movement by how far the camera points away from this object's axes.
 * Horizontal is the forward vector dotted with transform.right, vertical is forward dotted with
 * transform.up, and roll is the camera's right dotted with up. GetMovePercentage returns a
 * multiplier per axis: 1 inside the soft boundary, falling linearly to 0 at the hard boundary, and
 * 0 beyond it. IsWithinFrustum tests only the soft boundaries.
 */
using UnityEngine;

public class CameraClamping : MonoBehaviour
{
    [Tooltip("x = soft boundary; y = hard boundary. Linear reduction between hard and soft boundaries")]
    public Vector2 LeftBoundary;
    [Tooltip("x = soft boundary; y = hard boundary. Linear reduction between hard and soft boundaries")]
    public Vector2 RightBoundary;
    [Tooltip("x = soft boundary; y = hard boundary. Linear reduction between hard and soft boundaries")]
    public Vector2 TopBoundary;
    [Tooltip("x = soft boundary; y = hard boundary. Linear reduction between hard and soft boundaries")]
    public Vector2 BottomBoundary;
    [Tooltip("Speed at which the camera is pushed back towards the play area when wandering off")]
    public float ResetSpeed;
    [Tooltip("Maximum Gesture Speed")]
    public float MaximumGestureSpeed;
    [Tooltip("Maximum magnitude allowed")]
    public float MaxMagnitude;

	public bool DebugClamping = false;

    public bool Active = true;

    private void Update()
    {
		if (DebugClamping)
		{
			Vector3 camera_forward = CameraManager.Instance.transform.forward;
			float hDot = DotH (camera_forward);
			float vDot = DotV (camera_forward);
			float wDot = DotW (CameraManager.Instance.transform.right);
			return;
		}
    }

    public bool IsWithinFrustum(Vector3 _forward)
    {
        // The input is normalized here, while GetMovePercentage uses its vectors as given.
        Vector3 forward = _forward.normalized;
        float hdot = DotH(forward);
        float vdot = DotV(forward);
        return hdot >= LeftBoundary.x && hdot <= RightBoundary.x && vdot <= TopBoundary.x && vdot >= BottomBoundary.x;
    }

    public float DotH(Vector3 forward)
    {
        float dot = Vector3.Dot(forward, transform.right);
        return dot;
    }

    public float DotV(Vector3 forward)
    {
        float dot = Vector3.Dot(forward, transform.up);
        return dot;
    }
    public float DotW(Vector3 right)
    {
        float dot = Vector3.Dot(right, transform.up);
        return dot;
    }

    public Vector2 GetMovePercentage(Vector3 forward, Vector3 right)
    {
        // When inactive, movement is allowed in full on both axes.
        if (!Active)
        {
            return Vector2.one;
        }

        float hdot = DotH(forward);
        float vdot = DotV(forward);
        float wdot = DotW(right);

        Vector2 movePercentage = new Vector2(1, 1);
        Vector2 vecCam = new Vector2(hdot, vdot);

        // If the combined horizontal and vertical dot, or the absolute roll dot, exceeds
        // MaxMagnitude, all movement stops.
        if (vecCam.magnitude > MaxMagnitude || System.Math.Abs(wdot) > MaxMagnitude)
        {
            return Vector2.zero;
        }

        // Left boundaries assume hard (y) is below soft (x). Example with Left = (-0.5, -0.7):
        // hdot -0.6 gives (-0.7 + 0.6) / (-0.7 + 0.5) = 0.5, -0.5 gives 1 and -0.7 gives 0.
        if (hdot < LeftBoundary.y)
        {
            movePercentage.x = 0f;
        }
        else if (hdot < LeftBoundary.x)
        {
            movePercentage.x = (LeftBoundary.y - hdot) / (LeftBoundary.y - LeftBoundary.x);
        }
        else if (hdot > RightBoundary.y)
        {
            movePercentage.x = 0f;
        }
        else if (hdot > RightBoundary.x)
        {
            movePercentage.x = (RightBoundary.y - hdot) / (RightBoundary.y - RightBoundary.x);
        }

        // The vertical axis follows the same pattern, with Bottom in the place of Left and Top in
        // the place of Right.
        if (vdot < BottomBoundary.y)
        {
            movePercentage.y = 0f;
        }
        else if (vdot < BottomBoundary.x)
        {
            movePercentage.y = (BottomBoundary.y - vdot) / (BottomBoundary.y - BottomBoundary.x);
        }
        else if (vdot > TopBoundary.y)
        {
            movePercentage.y = 0f;
        }
        else if (vdot > TopBoundary.x)
        {
            movePercentage.y = (TopBoundary.y - vdot) / (TopBoundary.y - TopBoundary.x);
        }

        return movePercentage;
    }
}
