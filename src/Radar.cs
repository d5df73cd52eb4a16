/*
 * Runs a single radar. Start closes building unlock entry 11 and sets the radar-built flag, and
 * OnDestroy undoes both. Its triggers run opposite to the observatory's: a controlled astronaut
 * entering fires Idle with a green light, and leaving fires Active with a red light, so Active is
 * set while no astronaut is near.
 */
using UnityEngine;

public class Radar : Building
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
        SystemStatus.status.buildingUnlockStatus[11] = false;
        SystemStatus.status.isRadarBuilded = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>())
        {
            if (SC.System.controledObject is Astronaut)
            {
                animator.SetTrigger("Idle");
                diods.GreenLightSolid();
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>() || collision.gameObject == SC.System.controledObject.gameObject)
        {
            animator.SetTrigger("Active");
            diods.RedLightSolid();
        }
    }

    private void OnDestroy()
    {
        SystemStatus.status.buildingUnlockStatus[11] = true;
        SystemStatus.status.isRadarBuilded = false;
    }
}
