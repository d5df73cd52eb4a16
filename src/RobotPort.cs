/*
 * Runs a robot repair port. The first Robot entering its trigger makes the port active, with the
 * Active trigger and a green light. While active, every robot staying inside gains 15 health per
 * second until full. When a robot leaves, the port checks its collider for any robot still present
 * and goes idle only if none remains. Flash adds sprite masks over the port's sorting range and
 * then waits one second. A static count closes unlock entry 1 at ten ports.
 */
using System.Collections;
using UnityEngine;

public class RobotPort : Building
{
    public static int AMOUNT;

    [SerializeField]
    private Diods diods;

    private bool isActive;

    private int amountMax = 10;

    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.Building;
        animator = GetComponent<Animator>();
        diods = GetComponent<Diods>();
        collider = GetComponent<Collider2D>();
    }

    private void Start()
    {
        AMOUNT += 1;
        if (AMOUNT >= amountMax)
        {
            SystemStatus.status.buildingUnlockStatus[1] = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the first robot switches the port on; later arrivals find it already active.
        if (!isActive)
        {
            if (collision.gameObject.GetComponent<Robot>())
            {
                animator.SetTrigger("Active");
                diods.GreenLightSolid();
                isActive = true;
            }
        }
    }
    private void OnTriggerStay2D(Collider2D collision)
    {
        if (isActive)
        {
            Robot robot = collision.gameObject.GetComponent<Robot>();
            if (robot != null)
            {
                if (robot.GetPercentHealth() < 1f)
                {
                    // Trigger stay runs on the physics step, so fixedDeltaTime gives 15 health per
                    // second. With 0.02 s steps that is 0.3 per step.
                    robot.AddHealth(15f * Time.fixedDeltaTime);
                }
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (isActive)
        {
            if (collision.gameObject.GetComponent<Robot>())
            {
                System.Collections.Generic.List<Collider2D> list = new System.Collections.Generic.List<Collider2D>();
                // Looks for any robot still overlapping before going idle, so one robot leaving
                // does not stop repairs for another still docked.
                collider.OverlapCollider(new ContactFilter2D(), list);
                Collider2D tempRobot = list.Find(coll => coll.GetComponent<Robot>());
                if (!tempRobot)
                {
                    animator.SetTrigger("Idle");

                    diods.RedLightSolid();

                    isActive = false;
                }
            }
        }
    }

    public void Flash()
    {
        StartCoroutine(FlashRoutine());
    }

    private IEnumerator FlashRoutine()
    {
        // Waits one frame before gathering the renderers.
        yield return null;

        SpriteRenderer[] spriteRenderers = transform.GetComponentsInChildren<SpriteRenderer>();

        // Min starts at 2500 and max at 0 so the first renderer sets both. With orders 3, 7 and 5
        // the range becomes 3 to 7.
        int minSortOrder = 2500;
        int maxSortOrder = 0;

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            if (minSortOrder > spriteRenderers[i].sortingOrder)
            {
                minSortOrder = spriteRenderers[i].sortingOrder;
            }
            if (maxSortOrder < spriteRenderers[i].sortingOrder)
            {
                maxSortOrder = spriteRenderers[i].sortingOrder;
            }
        }

        for (int i = 0; i < spriteRenderers.Length; i++)
        {
            // Skips objects that already have a mask, so calling Flash again adds no second mask.
            if (spriteRenderers[i].transform.gameObject.GetComponent<SpriteMask>() != null)
                continue;

            SpriteMask spriteMask = spriteRenderers[i].transform.gameObject.AddComponent<SpriteMask>();
            spriteMask.sprite = spriteRenderers[i].sprite;
            // The custom range limits each mask to sprites on the Space layer with sorting orders
            // between the minimum and maximum found above.
            spriteMask.isCustomRangeActive = true;
            spriteMask.frontSortingLayerID = SortingLayer.NameToID("Space");
            spriteMask.frontSortingOrder = maxSortOrder;
            spriteMask.backSortingLayerID = SortingLayer.NameToID("Space");
            spriteMask.backSortingOrder = minSortOrder;
        }

        // This one-second wait only delays the coroutine's end; the masks added above stay in
        // place afterwards.
        float counter = 0;
        float duration = 1;
        while (counter < duration)
        {
            counter += Time.deltaTime;
            yield return null;
        }
    }

    private void OnDestroy()
    {
        AMOUNT -= 1;
        // Any destruction leaving ten or fewer ports reopens entry 1.
        if (AMOUNT <= amountMax)
        {
            SystemStatus.status.buildingUnlockStatus[1] = true;
        }
    }
}
