/*
 * A building that turns every JUNK_BOX_COUNT junk boxes into one energy box. Junk arrives as a
 * JunkBox, in a trolley, or through AddJunkBox, and each arrival adds one to junkBoxes and calls
 * ProductionCheck. ProductionCheck starts Production only when enough junk is waiting and fewer
 * than three energy boxes overlap the collider; otherwise it retries in 3 seconds. Start and
 * OnDestroy set the built flag and lock or unlock building entry 7.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GeneralNameSpace;

public class Scrapheap : Building
{
    private Diods diods;
    public Transform boxTransform;
    public const int JUNK_BOX_COUNT = 3;
    public int junkBoxes;

    void Awake()
    {
        type = SpaceType.Building;
        animator = GetComponent<Animator>();
        collider = GetComponent<Collider2D>();
        diods = GetComponent<Diods>();
    }

    // Start is called before the first frame update
    void Start()
    {
        SystemStatus.status.isScrapheapBuilded = true;
        SystemStatus.status.buildingUnlockStatus[7] = false;
        // Drops any robot Destroy tasks for junk boxes already under spaceT.
        new List<JunkBox>(SC.System.spaceT.GetComponentsInChildren<JunkBox>()).ForEach(item => {
            TaskAI destroyTask = SC.System.robotsAI.GetTask(item, AITaskType.Destroy);
            if (destroyTask != null)
            {
                SC.System.robotsAI.RemoveTask(destroyTask);
            }
        });
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>() && SC.System.controledObject is Astronaut) //Restart Energy
        {
            diods.GreenLightSolid();
        }

        JunkBox junk = collision.gameObject.GetComponent<JunkBox>();
        if (junk != null)
        {
            // Counted before Collect, so production can begin during this callback.
            junkBoxes++;
            ProductionCheck();

            junk.Collect();
        }

        Trolley trolley = collision.gameObject.GetComponent<Trolley>();
        if (trolley != null)
        {
            // Only trolleys carrying a JunkBox are unloaded here.
            if (trolley.box is JunkBox)
            {
                trolley.UnloadTrolley();
                junkBoxes++;
                ProductionCheck();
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
    public void AddJunkBox()
    {
        junkBoxes++;
        ProductionCheck();
    }
    void ProductionCheck() // Try to create of energy box
    {
        // With 4 junk boxes, production runs and leaves 1.
        if (junkBoxes >= JUNK_BOX_COUNT)
        {
            List<Collider2D> overlaps = new List<Collider2D>();
            collider.OverlapCollider(new ContactFilter2D(), overlaps);
            int energybox_count = 0;
            for (int i = 0; i < overlaps.Count; i++)
            {
                if (overlaps[i].GetComponent<EnergyBox>())
                    energybox_count++;
            }

            // Production waits while three or more energy boxes sit on the collider, which keeps
            // output from piling up; the check runs again 3 s later.
            if (energybox_count < 3)
                StartCoroutine(Production());
            else
            {
                // CancelInvoke keeps repeated checks from stacking several pending retries.
                CancelInvoke(nameof(ProductionCheck));
                Invoke(nameof(ProductionCheck), 3f);
            }
        }
    }

    private IEnumerator Production()
    {
        //Energy box production
        junkBoxes -= JUNK_BOX_COUNT;
        animator.SetTrigger("Energy");

        yield return new WaitForSeconds(3f);

        CreateEnergyBox();
        animator.ResetTrigger("Energy");

        yield return new WaitForSeconds(3f);
        // The re-check drains leftover junk; 7 boxes go to 4, then to 1, which stays until more
        // arrives.
        ProductionCheck();
    }

    public void CreateEnergyBox() //Created item
    {
        EnergyBox energyBox = (EnergyBox)SC.System.spawner.Create(SpaceType.EnergyBox, boxTransform.position);
        energyBox.transform.rotation = boxTransform.rotation;
        // Launched along the building's right axis turned 45 degrees, with a random force of 2000
        // to 3000.
        energyBox.Push(Quaternion.Euler(new Vector3(0f, 0f, 45f))*transform.right, Random.Range(2000f, 3000f));
    }

    void OnDestroy()
    {
        SystemStatus.status.isScrapheapBuilded = false;
        SystemStatus.status.buildingUnlockStatus[7] = true;
    }
}
