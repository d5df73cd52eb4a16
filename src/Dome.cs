/*
 * Runs a dome that produces energy boxes in a self-restarting coroutine. Each cycle waits 100
 * seconds. If fewer than three energy boxes overlap the dome's collider, the dome opens, fires the
 * Energy trigger, spawns a box at boxTransform and pushes it out, then closes. The isProduction
 * flag keeps an astronaut's exit from closing the door mid-cycle. A static count closes building
 * unlock entry 4 at ten domes and reopens it on destruction.
 */
using UnityEngine;
using System.Collections.Generic;

public class Dome : Building
{
    public static int AMOUNT;

    private const float PRODUCTION_SPEED = 100f;
    private bool isProduction;

    public Transform boxTransform;



    [SerializeField]
    private Diods diods;



    private int amountMax = 10;



    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.Building;
        animator = GetComponent<Animator>();
        collider = GetComponent<Collider2D>();
        animator.SetLayerWeight(1, 1f);

        diods = GetComponent<Diods>();
    }



    private void Start()
    {
        StartCoroutine(Production());

        AMOUNT += 1;
        if (AMOUNT >= amountMax)
        {
            SystemStatus.status.buildingUnlockStatus[4] = false;
        }
    }



    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>())
        {
            if (SC.System.controledObject is Astronaut)
            {
                animator.SetBool("Open", true);
                diods.GreenLightSolid();
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>() || collision.gameObject == SC.System.controledObject.gameObject)
        {
            // A running production cycle owns the door, so leaving does not close it; the cycle
            // closes it at its own end.
            if (!isProduction)
            {
                animator.SetBool("Open", false);
            }
            diods.RedLightSolid();
        }
    }



    /// <summary>
    /// Проверяет наличие энергоблоков
    /// </summary>
    private bool ProductionCheck()
    {
        // Gathers every collider overlapping the dome and counts those carrying an EnergyBox.
        List<Collider2D> list = new List<Collider2D>();
        collider.OverlapCollider(new ContactFilter2D(), list);
        int boxCount = 0;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].GetComponent<EnergyBox>())
            {
                boxCount++;
            }
        }
        // Production is allowed only with 0, 1 or 2 boxes present, so at most three build up
        // around the dome.
        return boxCount < 3;
    }

    private System.Collections.IEnumerator Production()
    {
        // A producing cycle takes 100 s, then 3 s open, then 1.5 s to the spawn, then 4 s to
        // close, about 108.5 s in all. A blocked cycle simply tries again after another 100 s.
        yield return new WaitForSeconds(PRODUCTION_SPEED);

        if (ProductionCheck())
        {
            isProduction = true;
            animator.SetBool("Open", true);
            yield return new WaitForSeconds(3);

            animator.SetTrigger("Energy");
            yield return new WaitForSeconds(1.5f);
            CreateEnergyBox();
            // Clears the trigger if it was not consumed, so it cannot fire again in the next
            // cycle.
            animator.ResetTrigger("Energy");
            yield return new WaitForSeconds(4);

            animator.SetBool("Open", false);
            isProduction = false;
        }
        // Restarts as a new coroutine rather than looping; the chain ends when the object is
        // destroyed.
        StartCoroutine(Production());
    }

    private void CreateEnergyBox()
    {
        EnergyBox energyBox = (EnergyBox)SC.System.spawner.Create(GeneralNameSpace.SpaceType.EnergyBox, boxTransform.position);
        // Push strength is random between 1000 and 1500 along the dome's right direction.
        energyBox.Push(transform.right, Random.Range(1000f, 1500f));
    }

    private void OnDestroy()
    {
        AMOUNT -= 1;
        // Any destruction leaving ten or fewer domes reopens entry 4.
        if (AMOUNT <= amountMax)
        {
            SystemStatus.status.buildingUnlockStatus[4] = true;
        }
    }
}
