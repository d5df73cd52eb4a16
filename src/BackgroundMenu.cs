/*
 * Drives the menu background. Start builds 700 dynamic stars, which flare every late update. A
 * self-restarting coroutine launches spacecraft and sometimes freighters under the spaceCrafts
 * transform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackgroundMenu : MonoBehaviour
{
    [Header("Transforms")]
    public Transform dynamicStars;
    public Transform dynamicRocks;
    public Transform spaceCrafts;

    [Header("Controllers")]
    public BG_SpaceCrafts spaceCraftsController;
    public BG_Freighters freightresController;
    public BG_DynamicStars dynamicStarsController;

    



    // Start is called before the first frame update
    void Start()
    {
        dynamicStarsController.Create(dynamicStars, 700);
        StartCoroutine(BG_SpaceCrafts());
    }
    public void LateUpdate()
    {
        dynamicStarsController.StarsUpdate();
    }
    /// <summary>
    /// Each pass waits a random 1 to 3 seconds and spawns a spacecraft. With 50% odds it also adds
    /// a freighter, but only if none exists under spaceCrafts. It then restarts itself, so spawning
    /// continues while this component runs.
    /// </summary>
    IEnumerator BG_SpaceCrafts()
    {
        yield return new WaitForSeconds(Random.Range(1f, 3f));
        spaceCraftsController.Create(spaceCrafts);
        if (Random.value > 0.5f && spaceCrafts.GetComponentInChildren<BG_Freighter>() == null)
        {
            freightresController.Create(spaceCrafts);
        }
        StartCoroutine(BG_SpaceCrafts());
    }
}
