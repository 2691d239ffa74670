/*
 * Rotates its object according to axes. MouseX turns it about local up using the Horizontal input
 * axis. MouseY pitches it from its starting rotation using a clamped, smoothed Mouse Y angle; that
 * path accumulates rotationY and averages its recent values. ClampAngle is a standalone helper
 * that reduces an angle modulo 360 and clamps it.
 */
using System.Collections.Generic;
using UnityEngine;

public class MouseLook : MonoBehaviour
{
    public enum RotationAxes { MouseX = 1, MouseY = 2 }
    public RotationAxes axes = RotationAxes.MouseX;

    public float sensitivityX = 10F;
    public float sensitivityY = 9F;

    public float minimumX = -360F;
    public float maximumX = 360F;
    public float minimumY = -85F;
    public float maximumY = 85F;

    public bool invertY;

    float rotationX;
    float rotationY;
    List<float> rotArrayX = new List<float>();
    float rotAverageX;
    List<float> rotArrayY = new List<float>();
    float rotAverageY;
 
    public float framesOfSmoothing = 5;
 
    Quaternion originalRotation;

    [HideInInspector]
    public bool movementPaused = false;
 
    void Start ()
    {
        // Freezing physics rotation keeps collisions from turning the object against the scripted
        // rotation.
        if (GetComponent<Rigidbody>())
            GetComponent<Rigidbody>().freezeRotation = true;
        // Pitch is applied on top of this rotation, so the object's initial tilt is preserved.
        originalRotation = transform.localRotation;
    }
 
    void Update ()
    {
        if (axes == RotationAxes.MouseX)
        {
            // Scales by deltaTime, so sensitivityX acts as degrees per second: 10 with full input
            // turns 10 degrees per second.
            var rotation = Input.GetAxis("Horizontal") * sensitivityX * Time.deltaTime;
            transform.localRotation *= Quaternion.AngleAxis(rotation, Vector3.up);
        }
        else 
        {
            rotAverageY = 0f;

            var invert = 1F;
            if (invertY)
            {
                invert = -1F;
            }
 
            rotationY += Input.GetAxis("Mouse Y") * sensitivityY * invert * Time.deltaTime;

            // Clamped before averaging, so the smoothed angle also stays within [minimumY,
            // maximumY].
            rotationY = Mathf.Clamp (rotationY, minimumY, maximumY);
 
            rotArrayY.Add(rotationY);
 
            // The window is trimmed once it reaches framesOfSmoothing, so it holds at most
            // framesOfSmoothing - 1 values; with the default 5, the last 4 angles are averaged.
            if (rotArrayY.Count >= framesOfSmoothing)
                rotArrayY.RemoveAt(0);
            for (int j = 0; j < rotArrayY.Count; j++ ) {
                rotAverageY += rotArrayY[j];
            }
            rotAverageY /= rotArrayY.Count;

            // Rotating about Vector3.left means a positive angle tips the forward vector upward.
            var yQuat = Quaternion.AngleAxis (rotAverageY, Vector3.left);
            transform.localRotation = originalRotation * yQuat;
        }
    }

    public void SetSensitivity(float s) 
    {
        sensitivityX = s;
        sensitivityY = s;
    }

    public static float ClampAngle (float angle, float min, float max)
    {
        // C#'s % keeps the sign, so -370 becomes -10 and 725 becomes 5 before clamping.
        angle %= 360;
        if ((angle >= -360F) && (angle <= 360F)) {
            if (angle < -360F)
            {
                angle += 360F;
            }
            if (angle > 360F)
            {
                angle -= 360F;
            }           
        }
        return Mathf.Clamp (angle, min, max);
    }
}
