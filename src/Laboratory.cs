/*
 * Runs a laboratory building that is built once. Start closes building unlock entry 3 and
 * OnDestroy reopens it, with no count kept. The diode lights show green when an astronaut enters
 * while an astronaut is controlled, and red after it or the controlled object leaves.
 */
using UnityEngine;

public class Laboratory : Building
{
    [SerializeField]
    private Diods diods;

    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.Building;
        animator = GetComponent<Animator>();

        diods = GetComponent<Diods>();
    }

    private void Start()
    {
        SystemStatus.status.buildingUnlockStatus[3] = false;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>())
        {
            if (SC.System.controledObject is Astronaut)
            {
                diods.GreenLightSolid();
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>() || collision.gameObject == SC.System.controledObject.gameObject)
        {
            diods.RedLightSolid();
        }
    }

    private void OnDestroy()
    {
        SystemStatus.status.buildingUnlockStatus[3] = true;
    }
}
