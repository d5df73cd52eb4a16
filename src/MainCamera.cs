/*
 * Drives the scene camera whenever CameraUpdate is called. The camera follows a target with
 * SmoothDamp and an offset, and turns so the rotation target lies straight down the screen. It
 * eases its orthographic size toward a zoom chosen per control mode and adds decaying positional
 * and rotational shake. CameraSettings picks targets and tuning per mode and runs from the
 * constructor. The shake setters only store values that CameraUpdate decays.
 */
using UnityEngine;

public class MainCamera
{
    /// <summary>
    /// SmoothDamp keeps its state in this field across frames, so it must persist between calls.
    /// </summary>
    private Vector3 velocity = Vector3.zero;
    private float zoom;
    private Camera mainCamera;
    private float dampTime;
    private float smoothSpeed;
    private float shakeDecay;
    private float shakeIntensity;
    private float shakeRotIntensity;
    private float shotIntensity;
    private float distance;

    private Vector2 cameraOffset;
    private Vector2 shotVector;
    private Vector2 cameraDynamicOffset;

    private Transform positionTarget;
    private Transform rotationTarget;

    private GeneralNameSpace.PlayerControl mode;

    public MainCamera(GeneralNameSpace.PlayerControl mode)
    {
        mainCamera = SC.System.mainCameraT.GetComponent<Camera>();
        CameraSettings(mode);
    }

    public void CameraUpdate()
    {
        // With no controlled object nothing moves, and shake does not decay either.
        if (SC.System.controledObject != null)
        {
            switch (mode)
            {
                case GeneralNameSpace.PlayerControl.Astronaut:
                case GeneralNameSpace.PlayerControl.Lounger:
                case GeneralNameSpace.PlayerControl.Mech:
                case GeneralNameSpace.PlayerControl.Guard:
                case GeneralNameSpace.PlayerControl.ElectroTank:
                case GeneralNameSpace.PlayerControl.Transporter:
                case GeneralNameSpace.PlayerControl.Racer:
                case GeneralNameSpace.PlayerControl.Arachnid:
                case GeneralNameSpace.PlayerControl.MineLayer:
                case GeneralNameSpace.PlayerControl.Dragonfly:
                case GeneralNameSpace.PlayerControl.Lime03:
                    CameraPosition();
                    CameraRotation();
                    CameraSmoothZooming(0f);
                    break;
            }

            // Shake falls by 1 per second, so a shake of 0.6 is gone after 0.6 s; values above 1
            // are clamped to 1 on the first update.
            shakeIntensity -= shakeDecay * Time.deltaTime;
            shakeIntensity = (Mathf.Clamp(shakeIntensity, 0f, 1f));
            shakeRotIntensity -= shakeDecay * Time.deltaTime;
            shakeRotIntensity = (Mathf.Clamp(shakeRotIntensity, 0f, 1f));

            // The shot kick also fades at 1 per second.
            shotIntensity = Mathf.Clamp(shotIntensity - (1f * Time.deltaTime), 0f, 1f);
        }
    }

    private void CameraPosition()
    {
        // The offset glides toward the dynamic offset at 5 units per second instead of jumping.
        cameraOffset = Vector2.MoveTowards(cameraOffset, cameraDynamicOffset, 5f * Time.deltaTime);
        // Lerp from zero scales the stored vector by the intensity every frame. The kick therefore
        // shrinks both through the intensity and through its own repeated scaling.
        shotVector = Vector2.Lerp(Vector2.zero, shotVector, shotIntensity);

        // The offset is rotated with the camera so it stays screen-relative. dampTime is divided
        // by 100, so a dampTime of 30 gives a smooth time of 0.3 s.
        Vector3 pos = Vector3.SmoothDamp(SC.System.mainCameraT.transform.position, (Vector3)shotVector + positionTarget.position - SC.System.mainCameraT.transform.rotation * cameraOffset, ref velocity, dampTime / 100f);
        pos += (Vector3)(Random.insideUnitCircle * shakeIntensity);
        // Only x and y follow the target; the camera keeps its own depth.
        SC.System.mainCameraT.transform.position = new Vector3(pos.x, pos.y, SC.System.mainCameraT.transform.position.z);
    }
    private void CameraRotation()
    {
        Vector2 dir = rotationTarget.transform.position - SC.System.mainCameraT.transform.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        angle += Random.Range(-shakeRotIntensity, shakeRotIntensity) * 2f;
        // Adding 90 degrees points the camera's up axis away from the rotation target, so the
        // planet stays below. Shake adds up to twice its intensity in degrees.
        SC.System.mainCameraT.transform.rotation = Quaternion.Euler(0f, 0f, angle + 90);
    }

    private float CameraSpeedZoom()
    {
        // The distance between the camera position plus offset and the follow target.
        return ((Vector2)SC.System.mainCameraT.transform.position + cameraOffset - (Vector2)positionTarget.position).magnitude;
    }
    private void CameraSmoothZooming(float velocityZoom)
    {
        // The target size is clamped to 5 to 32 and approached at smoothSpeed units per second.
        // For example, with a size of 14 and a zoom of 10, the change takes 2 s.
        mainCamera.orthographicSize = Mathf.MoveTowards(mainCamera.orthographicSize, Mathf.Clamp(zoom + velocityZoom, 5f, 32f), smoothSpeed * Time.deltaTime);
    }

    public void SetDynamicOffset(Vector2 offset)
    {
        cameraDynamicOffset = offset;
    }

    public void SetCameraShake(float shake)
    {
        shakeIntensity = shake;
        shakeRotIntensity = shake;
        // Every new shake resets the decay rate to 1 per second.
        shakeDecay = 1f;
    }
    public void SetCameraShake(float shakePos, float shakeRot)
    {
        shakeIntensity = shakePos;
        shakeRotIntensity = shakeRot;
        shakeDecay = 1f;
    }
    /// <summary>
    /// A full-strength one-off push of the camera, which then fades as described above.
    /// </summary>
    public void SetShakeVector(Vector2 vector)
    {
        shotIntensity = 1f;
        shotVector = vector;
    }

    /// <summary>
    /// Every mode follows the player and faces the planet. Only the downward offset, follow lag (a
    /// larger dampTime means slower) and zoom differ. Modes not listed keep their previous targets
    /// and tuning.
    /// </summary>
    public void CameraSettings(GeneralNameSpace.PlayerControl mode)
    {
        this.mode = mode;
        switch (mode)
        {
            case GeneralNameSpace.PlayerControl.Astronaut:
                positionTarget = SC.System.PlayerTransform;
                rotationTarget = SC.System.elysiumT;
                cameraOffset = new Vector2(0f, -1.5f);
                dampTime = 30f;
                smoothSpeed = 2f;
                zoom = 10f;
                break;
            case GeneralNameSpace.PlayerControl.Mech:
            case GeneralNameSpace.PlayerControl.Guard:
            case GeneralNameSpace.PlayerControl.Dragonfly:
            case GeneralNameSpace.PlayerControl.Lime03:
                positionTarget = SC.System.PlayerTransform;
                rotationTarget = SC.System.elysiumT;
                cameraOffset = new Vector2(0f, -1f);
                dampTime = 20f;
                smoothSpeed = 2f;
                zoom = 11f;
                break;
            case GeneralNameSpace.PlayerControl.Transporter:
            case GeneralNameSpace.PlayerControl.MineLayer:
                positionTarget = SC.System.PlayerTransform;
                rotationTarget = SC.System.elysiumT;
                cameraOffset = new Vector2(0f, -3f);
                dampTime = 50f;
                smoothSpeed = 2f;
                zoom = 11f;
                break;
            case GeneralNameSpace.PlayerControl.Lounger:
            case GeneralNameSpace.PlayerControl.ElectroTank:
            case GeneralNameSpace.PlayerControl.Racer:
                positionTarget = SC.System.PlayerTransform;
                rotationTarget = SC.System.elysiumT;
                cameraOffset = new Vector2(0f, -3f);
                dampTime = 40f;
                smoothSpeed = 2f;
                zoom = 10f;
                break;
            case GeneralNameSpace.PlayerControl.Arachnid:
                positionTarget = SC.System.PlayerTransform;
                rotationTarget = SC.System.elysiumT;
                cameraOffset = new Vector2(0f, -3.5f);
                dampTime = 20f;
                smoothSpeed = 2f;
                zoom = 10f;
                break;
        }
    }
}
