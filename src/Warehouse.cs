/*
 * A storage building. Each warehouse raises the energy and parts caps by 1000 on Start, except
 * during loading, and lowers them on destroy. While energy or parts boxes, or trolleys holding
 * one, sit in its trigger, it adds their amount to SystemStatus whenever that cap is not yet
 * reached, and shows a popup. Diodes show the energy level. The static AMOUNT locks building entry
 * 6 at nine warehouses.
 */
using UnityEngine;
using GeneralNameSpace;
using Assets;

public class Warehouse : Building
{
    public static int AMOUNT = 0;
    private int amountMax = 9;

    private Transform energyDiods;

    void Awake()
    {
        type = SpaceType.Building;
        animator = GetComponent<Animator>();
    }

    void Start()
    {
        // The diodes are the last child of the first child.
        energyDiods = transform.GetChild(0).GetChild(transform.GetChild(0).childCount - 1);
        EnergyDiodsUpdate();
        AMOUNT++;
        if (AMOUNT >= amountMax)
            SystemStatus.status.buildingUnlockStatus[6] = false;

        if (!SC.System.isLoadingTime)
        {
            SystemStatus.UpdateMaxEnergy(1000f);
            SystemStatus.UpdatePartsMax(1000);
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        EnergyBox energyBox = collision.gameObject.GetComponent<EnergyBox>();
        // Collects only while CheckEnergyMax returns false; otherwise the box stays in the trigger
        // and is checked again on the next stay.
        if(energyBox != null && !SystemStatus.CheckEnergyMax())
        {
            energyBox.Collect();
            // The box's health becomes the energy added.
            SystemStatus.AddEnergy(energyBox.health);
            ResourceInfo.Add(energyBox.transform.position, energyBox.health, ResourceInfoMode.Energy);

            // The diodes refresh only after a loose energy box is collected, not after trolley
            // unloads.
            EnergyDiodsUpdate();
        }

        PartsBox partsBox = collision.gameObject.GetComponent<PartsBox>();
        if(partsBox != null && !SystemStatus.CheckPartsMax())
        {
            partsBox.Collect();
            SystemStatus.AddParts((int)partsBox.health);
            ResourceInfo.Add(partsBox.transform.position, partsBox.health, ResourceInfoMode.Parts);
        }

        Trolley trolley = collision.gameObject.GetComponent<Trolley>();
        if (trolley != null && trolley.hasBox)
        {
            if (trolley.box is EnergyBox && !SystemStatus.CheckEnergyMax())
            {
                float amount = trolley.UnloadTrolley();
                SystemStatus.AddEnergy(amount);
                ResourceInfo.Add(trolley.transform.position, amount, ResourceInfoMode.Energy);
            }
            else if (trolley.box is PartsBox && !SystemStatus.CheckPartsMax())
            {
                // The cast truncates, so an unload of 12.7 adds 12 parts.
                int amount = (int)trolley.UnloadTrolley();
                SystemStatus.AddParts(amount);
                ResourceInfo.Add(trolley.transform.position, amount, ResourceInfoMode.Parts);
            }
        }
    }

    public void EnergyDiodsUpdate()
    {
        float energyLevel = SystemStatus.GetEnergyPercent();
        // With 4 diodes the step is 0.25, and diode i lights only when the level exceeds
        // 0.25*(i+1), so a level of 0.6 lights two.
        float step = 1f / energyDiods.childCount;
        for (int i = 0; i < energyDiods.childCount; i++)
        {
            energyDiods.GetChild(i).gameObject.SetActive(energyLevel > step * (i + 1));
        }
    }
    void OnDestroy()
    {
        SystemStatus.UpdateMaxEnergy(-1000f);
        SystemStatus.UpdatePartsMax(-1000);

        AMOUNT--;
        if (AMOUNT <= amountMax)
            SystemStatus.status.buildingUnlockStatus[6] = true;
    }
}
