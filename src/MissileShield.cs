/*
 * Runs a shield building that captures AutoRockets. Each rocket that stays in its trigger is added
 * once to a list, and 0.1 s later, through CustomInvoke, its target is set to the shield's
 * transform. The Active animator flag rises while a rocket is inside. It drops in LateUpdate once
 * the list, pruned of destroyed rockets, is empty. A static count closes unlock entry 10 at three
 * shields.
 */
using System;
using GeneralNameSpace;
using UnityEngine;

public class MissileShield : Building
{
    public static int AMOUNT;

    [SerializeField]
    private Diods diods;

    public System.Collections.Generic.List<AutoRocket> rockets;

    private int amountMax = 3;

    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.Building;
        animator = GetComponent<Animator>();
        diods = GetComponent<Diods>();

        rockets = new System.Collections.Generic.List<AutoRocket>();
    }

    private void Start()
    {
        AMOUNT += 1;
        if (AMOUNT >= amountMax)
        {
            SystemStatus.status.buildingUnlockStatus[10] = false;
        }
    }

    private void LateUpdate()
    {
        // Destroyed rockets compare equal to null through Unity's overloaded equality, so this
        // drops them before the count is checked.
        rockets.RemoveAll(item => item == null);

        if (rockets.Count == 0)
        {
            animator.SetBool("Active", false);
        }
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
    private void OnTriggerStay2D(Collider2D collision)
    {
        AutoRocket rocket = collision.gameObject.GetComponent<AutoRocket>();

        if (rocket != null)
        {
            animator.SetBool("Active", true);
            // The Contains check keeps a rocket from being retargeted on every physics step it
            // spends inside.
            if (!rockets.Contains(rocket))
            {
                rockets.Add(rocket);
                this.CustomInvoke(() => rocket.SetTarget(transform), 0.1f);
            }
        }
    }
    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>() || collision.gameObject == SC.System.controledObject.gameObject)
        {
            diods.RedLightSolid();
        }

        AutoRocket rocket = collision.gameObject.GetComponent<AutoRocket>();
        if (rocket != null && rockets.Contains(rocket))
        {
            // Forgetting a rocket that left lets it be captured and retargeted again if it comes
            // back.
            rockets.Remove(rocket);    
        }
    }

    private void OnDestroy()
    {
        AMOUNT -= 1;
        // Any destruction leaving three or fewer shields reopens entry 10.
        if (AMOUNT <= amountMax)
        {
            SystemStatus.status.buildingUnlockStatus[10] = true;
        }
    }
}
