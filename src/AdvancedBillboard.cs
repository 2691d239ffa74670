/*
 * Each render pass, turns targetTransform to look at a chosen point with a chosen up vector. It
 * then keeps only the Euler axes enabled by onX, onY and onZ, and restores the rest from before
 * the turn. GetUpDirection maps an UpContext to a direction taken from a world axis, from this
 * object's axes, from contextTransform's axes, or from the line between contextTransform and this
 * object. GetFacePoint maps a FaceContext to a world point. The static camera must be assigned
 * before TowardsCamera is used, while the pole check reads Camera.main.
 */
using UnityEngine;

public class AdvancedBillboard : MonoBehaviour
{
    public enum FaceContext
    {
        TowardsCamera,
        GlobalX
    }

    public enum UpContext
    {
        GlobalX,
        GlobalY,
        GlobalZ,
        LocalX,
        LocalY,
        LocalZ,
        ContextX,
        ContextY,
        ContextZ,
        TargetLocation
    }

    /// <summary>
    /// Static, so one camera is shared by every billboard; GetFacePoint reads it for TowardsCamera.
    /// </summary>
    public static Camera camera;
    
    public FaceContext faceContext;
    public Transform targetTransform;
    public Transform contextTransform;

    public UpContext upContext;
    public UpContext extremeUpContext;

    public bool down;
    public bool extremeDown;

    public bool onX;
    public bool onY;
    public bool onZ;

    Vector3 GetUpDirection(UpContext context)
    {
        switch(context)
        {
            case UpContext.GlobalX:
                return new Vector3(1, 0, 0);
            case UpContext.GlobalY:
                return new Vector3(0, 1, 0);
            case UpContext.GlobalZ:
                return new Vector3(0, 0, 1);
            case UpContext.LocalX:
                return transform.right;
            case UpContext.LocalY:
                return transform.up;
            case UpContext.LocalZ:
                return transform.forward;
            case UpContext.ContextX:
                return contextTransform.right;
            case UpContext.ContextY:
                return contextTransform.up;
            case UpContext.ContextZ:
                return contextTransform.forward;
            // Points from contextTransform toward this object; this case and the Context cases
            // need contextTransform assigned.
            case UpContext.TargetLocation:
                return (transform.position - contextTransform.position).normalized;
            default:
                return new Vector3();
        }
    }

    /// <summary>
    /// Returns a world point to look at. GlobalX uses a very distant point, so nearby billboards
    /// all look roughly along +X.
    /// </summary>
    public Vector3 GetFacePoint(FaceContext context)
    {
        switch(context)
        {
            case FaceContext.TowardsCamera:
                return camera.transform.position;
            case FaceContext.GlobalX:
                return new Vector3(99999999f, 0, 0);
            default:
                return new Vector3();
        }
    }

    public void OnRenderObject()
    {
        // Saved so the axes left out by onX, onY and onZ can be put back after LookAt overwrites
        // the whole rotation.
        Vector3 originalEulers = targetTransform.localEulerAngles;
        var upDirection = GetUpDirection(upContext);

        if(down)
            upDirection = upDirection  * -1f;

        // A dot magnitude above 0.7 means the main camera looks within about 45 degrees of the up
        // axis. In that case extremeUpContext and extremeDown replace upContext and down.
        bool isFacingPole = Mathf.Abs(Vector3.Dot(Camera.main.transform.forward, upDirection)) > 0.7f;
        if(isFacingPole)
        {
            upDirection = GetUpDirection(extremeUpContext);
            if(extremeDown)
                upDirection = upDirection* -1f;
        }
        var targetPoint = GetFacePoint(faceContext);

        targetTransform.LookAt(targetPoint, upDirection);
       
        Vector3 newEulers = targetTransform.localEulerAngles;

        // Example: with only onY set, a LookAt result of (10, 90, 5) over an original (0, 30, 0)
        // gives (0, 90, 0), a pure yaw.
        targetTransform.localEulerAngles = new Vector3(
            onX ? newEulers.x : originalEulers.x, 
            onY ? newEulers.y : originalEulers.y, 
            onZ ? newEulers.z : originalEulers.z);
    }
}
