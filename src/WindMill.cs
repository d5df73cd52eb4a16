/*
 * A building that spawns one energy box per 65-second cycle, skipping the box when three or more
 * energy boxes overlap its collider. It spins a screw whose speed eases toward screwPower. An
 * astronaut entering sets the power to 0, and leaving sets a random 200 to 500. The static AMOUNT
 * locks building entry 5 at ten windmills.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GeneralNameSpace;

public class WindMill : Building
{
    public static int AMOUNT = 0;
    private int amountMax = 10;

    private Diods diods;
    private Transform screw;
    private TrailRenderer[] air;
    public Transform boxTransform;

    private const float PRODUCTION_SPEED = 65f;
    private float screwSpeed;
    private float screwPower;

    void Awake()
    {
        type = SpaceType.Building;
        animator = GetComponent<Animator>();
        collider = GetComponent<Collider2D>();
        diods = GetComponent<Diods>();
        screw = transform.GetChild(0).GetChild(2);
        air = screw.GetComponentsInChildren<TrailRenderer>();
        // Starts at 300 while screwPower is 0, so the screw slows down until an astronaut leaves.
        screwSpeed = 300f;
    }

    void Start()
    {
        StartCoroutine(Production());
        AMOUNT++;
        if (AMOUNT >= amountMax)
            SystemStatus.status.buildingUnlockStatus[5] = false;
    }

    private void Update()
    {
        // A lerp weight of deltaTime closes about that fraction of the gap each frame; at 60 fps
        // that is roughly 1/60. The result is then clamped to 0 to 500.
        screwSpeed = Mathf.Lerp(screwSpeed, screwPower, Time.deltaTime);
        screwSpeed = Mathf.Clamp(screwSpeed, 0f, 500f);
        foreach (var item in air)
        {
            // Trail length follows speed, so 500 gives a 0.5 second trail.
            item.time = screwSpeed/1000f;
        }
        // The negative angle spins the screw clockwise.
        screw.Rotate(0f, 0f, -screwSpeed*Time.deltaTime);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>() && SC.System.controledObject is Astronaut) //Restart Energy
        {
            screwPower = 0;
            animator.SetTrigger("Active");
            diods.GreenLightSolid();
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>() || collision.gameObject == SC.System.controledObject.gameObject) //Stop Energy
        {
            screwPower = Random.Range(200f, 500f);
            animator.SetTrigger("Idle");
            diods.RedLightSolid();
        }
    }

    bool ProductionCheck()
    {
        List<Collider2D> overlaps = new List<Collider2D>();
        collider.OverlapCollider(new ContactFilter2D(), overlaps);
        int energybox_count = 0;
        for (int i = 0; i < overlaps.Count; i++)
        {
            if (overlaps[i].GetComponent<EnergyBox>())
                energybox_count++;
        }

        // Production is allowed while fewer than three energy boxes overlap.
        if (energybox_count < 3)
            return true;

        return false;
}

    /// <summary>
    /// A cycle that produces lasts 65 + 1 + 4 = 70 seconds; a skipped one lasts 65. Each cycle ends
    /// by starting a fresh coroutine.
    /// </summary>
    IEnumerator Production()
    {
        //Energy box production
        yield return new WaitForSeconds(PRODUCTION_SPEED);

        if (ProductionCheck())
        {
            animator.SetTrigger("Energy");

            yield return new WaitForSeconds(1f);

            CreateEnergyBox();
            animator.ResetTrigger("Energy");

            yield return new WaitForSeconds(4f);
            animator.SetTrigger("Idle");
        }

        StartCoroutine(Production());
    }

    void CreateEnergyBox() //Created item
    {
        EnergyBox energyBox = (EnergyBox)SC.System.spawner.Create(SpaceType.EnergyBox, boxTransform.position);
        // The sign of a random value picks left or right along the building's right axis, and
        // Unity's Mathf.Sign returns 1 for 0.
        energyBox.Push(transform.right*Mathf.Sign(Random.Range(-1f, 1f)), Random.Range(1500f, 2000f));
    }

    void OnDestroy()
    {
        AMOUNT--;
        if (AMOUNT <= amountMax)
            SystemStatus.status.buildingUnlockStatus[5] = true;
    }
}
