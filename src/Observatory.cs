/*
 * Runs a single observatory. Start closes building unlock entry 12 and sets the observatory-built
 * flag, and OnDestroy undoes both. An astronaut entering while an astronaut is controlled fires
 * the Active trigger with a green light. The astronaut or the controlled object leaving fires Idle
 * with a red light.
 */
using UnityEngine;

public class Observatory : Building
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
        SystemStatus.status.buildingUnlockStatus[12] = false;
        SystemStatus.status.isObservatoryBuilded = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>())
        {
            if (SC.System.controledObject is Astronaut)
            {
                animator.SetTrigger("Active");
                diods.GreenLightSolid();
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>() || collision.gameObject == SC.System.controledObject.gameObject)
        {
            animator.SetTrigger("Idle");
            diods.RedLightSolid();
        }
    }

    private void OnDestroy()
    {
        SystemStatus.status.buildingUnlockStatus[12] = true;
        SystemStatus.status.isObservatoryBuilded = false;
    }
}
