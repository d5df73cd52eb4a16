/*
 * Drives the backdrop. On start it builds the star, rock and object controllers and begins a loop
 * that spawns background ships. BackgroundUpdate is public and not a Unity message, so it runs
 * only when called, and only after Start has created the controllers. It advances those
 * controllers, pins one background to the camera and turns the build frame with camera rotation. A
 * static flag records day or night for other code.
 */
using System.Collections;
using UnityEngine;

public class Background : MonoBehaviour
{
    /// <summary>
    /// Static, so one value is shared by every Background and is readable without an instance;
    /// SetDay and SetNight set it.
    /// </summary>
    public static bool isDay = true;

    #region private public variables
    [Header("Transforms")]
    public Transform relativeBackground;
    public Transform buildModeFrame;
    public Transform dynamicStars;
    public Transform dynamicRocks;
    public Transform spaceCrafts;
    public Transform dynamicObject;

    [Header("Controllers")]
    public SpaceCrafts spaceCraftsController;
    public Freighters freightresController;

    private float previousPlayerAngle;

    public DynamicStars dynamicStarsController { get; private set; }
    public DynamicRocks dynamicRocksController { get; private set; }
    public DynamicObjects dynamicObjectController { get; private set; }
    #endregion

    #region Methods
    private void Start()
    {
        // Spawns 700 stars and 100 rocks now; BackgroundUpdate dereferences these controllers, so
        // calling it before Start throws.
        dynamicStarsController = new DynamicStars(dynamicStars, 700);
        dynamicRocksController = new DynamicRocks(dynamicRocks, 100);
        dynamicObjectController = new DynamicObjects(dynamicObject);

        // Seeds the angle so the first BackgroundUpdate sees no rotation change.
        previousPlayerAngle = SC.System.mainCamera.transform.eulerAngles.z;
        StartCoroutine(BG_SpaceCrafts());
    }

    public void BackgroundUpdate()
    {
        dynamicStarsController.StarsUpdate();
        dynamicRocksController.RocksUpdate();
        dynamicObjectController.ObjectsUpdate();

        // Keeps its own z so draw depth is unchanged while it follows camera x and y.
        relativeBackground.position = new Vector3(SC.System.mainCameraT.transform.position.x, SC.System.mainCameraT.transform.position.y, relativeBackground.position.z);
        relativeBackground.rotation = SC.System.mainCameraT.rotation;

        // DeltaAngle gives the signed shortest turn, so 359° to 1° counts as 2°. Lerp with t =
        // deltaTime turns the frame by about 10 × that × deltaTime, e.g. a 2° camera turn at
        // deltaTime 0.02 adds 0.4°.
        buildModeFrame.rotation = Quaternion.Euler(0f, 0f, Mathf.LerpAngle(buildModeFrame.eulerAngles.z, buildModeFrame.eulerAngles.z + (10 * Mathf.DeltaAngle(previousPlayerAngle, SC.System.mainCamera.transform.eulerAngles.z)), Time.deltaTime));
        previousPlayerAngle = SC.System.mainCamera.transform.eulerAngles.z;
    }

    public void SetDay()
    {
        isDay = true;
        SC.System.SetDay();
    }

    public void SetNight()
    {
        isDay = false;
        SC.System.SetNight();
    }

    /// <summary>
    /// Waits 1 to 3 seconds and spawns a ship. About half the time it also spawns a freighter, but
    /// only if none is already a child of spaceCrafts. It then starts itself again, so spawning
    /// repeats while this component is active.
    /// </summary>
    IEnumerator BG_SpaceCrafts()
    {
        yield return new WaitForSeconds(Random.Range(1f, 3f));

        spaceCraftsController.Create();

        if (Random.value > 0.5f && spaceCrafts.GetComponentInChildren<Freighter>() == null)
        {
            freightresController.Create();
        }
        StartCoroutine(BG_SpaceCrafts());
    }
    #endregion
}
