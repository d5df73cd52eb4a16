/*
 * Runs a port that refuels machines. Its trigger remembers the last Machine that stays inside and
 * forgets it when that machine exits. Tank starts a coroutine, unless one is already running, that
 * each frame moves energy at 100 per second from the global store into that machine. The transfer
 * stops when the machine is full, leaves, or the store cannot pay. Door animations follow an
 * astronaut entering and leaving, and a static count closes unlock entry 2 at ten ports.
 */
using System.Collections;
using UnityEngine;

public class MachinePort : Building
{
    public static int AMOUNT;

    public Machine machine { get; private set; }
    public bool isTanking { get; private set; }

    [SerializeField]
    private Diods diods;

    public const float TANKING_SPEED = 100f;

    private int amountMax = 10;

    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.Building;
        animator = GetComponent<Animator>();
        diods = GetComponent<Diods>();
    }

    private void Start()
    {
        AMOUNT += 1;
        if (AMOUNT >= amountMax)
        {
            SystemStatus.status.buildingUnlockStatus[2] = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>())
        {
            if (SC.System.controledObject is Astronaut)
            {
                // Clearing the opposite trigger first keeps a queued Close from firing after this
                // Open.
                animator.ResetTrigger("Close");
                animator.SetTrigger("Open");
                diods.GreenLightSolid();
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        Machine tempMachine = collision.GetComponent<Machine>();
        if (tempMachine != null)
        {
            // With several machines inside, the one reported last in the physics step becomes the
            // target.
            machine = tempMachine;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>() || collision.gameObject == SC.System.controledObject.gameObject)
        {
            animator.ResetTrigger("Open");
            animator.SetTrigger("Close");
            diods.RedLightSolid();
        }
        Machine tempMachine = collision.GetComponent<Machine>();
        // Clears only when the leaving machine is the remembered one.
        if (machine != null && machine == tempMachine)
        {
            machine = null;
        }
    }

    public void Tank()
    {
        // The isTanking guard keeps two coroutines from doubling the transfer.
        if (!isTanking)
            StartCoroutine(Tanking());
    }

    private IEnumerator Tanking()
    {
        isTanking = true;
        animator.SetBool("Tank", isTanking);

        // Energy is taken from the store before it is given to the machine, so the loop ends as
        // soon as RemoveEnergy returns false. At 60 fps each frame moves about 1.67 energy.
        while (machine != null && machine.GetPercentEnergy() < 1f && SystemStatus.RemoveEnergy(TANKING_SPEED * Time.deltaTime))
        {
            machine.AddEnergy(TANKING_SPEED * Time.deltaTime);
            yield return null;
        }

        isTanking = false;
        animator.SetBool("Tank", isTanking);
    }

    private void OnDestroy()
    {
        AMOUNT -= 1;
        // Any destruction leaving ten or fewer ports reopens entry 2.
        if (AMOUNT <= amountMax)
        {
            SystemStatus.status.buildingUnlockStatus[2] = true;
        }
    }
}
