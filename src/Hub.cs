/*
 * Runs the central hub building. Awake marks a hub as built. Start begins a repeating signal-ring
 * animation and removes the slot of every other Hub the architecture reports, so one hub remains.
 * On a new game, Init locks all building slots, unlocks ten slots around its own, closes building
 * unlock entry 0 and opens entries 1 to 3. While boxes or trolleys stay in its trigger, it turns
 * energy and parts into stored resources as long as the matching store is not full.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Assets;

public class Hub : Building
{
    public SpriteRenderer[] signalCircles;

    [SerializeField]
    private Diods diods;

    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.Building;
        animator = GetComponent<Animator>();
        diods = GetComponent<Diods>();

        SystemStatus.status.isHubBuilded = true;
    }

    private void Start()
    {
        StartCoroutine(SignalsAnim());

        // Проверка на наличие других хабов
        List<Building> hubs = new List<Building>(SC.System.elysium.architecture.GetBuildingsOfType<Hub>());
        // Walks the list backwards and removes the slot of each hub that is not this one, so the
        // hub starting now replaces any earlier one.
        if (hubs.Count > 1)
        {
            for (int i = hubs.Count - 1; i >= 0; i--)
            {
                if (hubs[i] != this)
                {
                    hubs[i].slot.Remove();
                }
            }
        }
    }

    public override void Init(BuildingMenu menu, BuildingSlot slot)
    {
        base.Init(menu, slot);

        if (SC.System.setNewGame)
        {
            for (int i = 0; i < SystemStatus.status.buildingSlotData.Length; i++)
            {
                SC.System.elysium.architecture.GetSlot(i).UpdateSlot(false);
                SystemStatus.status.buildingSlotData[i].isUnlocked = false;
            }

            // Starts five slots before the hub and wraps around the slot ring. Example: with 40
            // slots and the hub on slot 2, ind starts at -3 and becomes 37, and the ten unlocked
            // slots are 37 to 39 and 0 to 6.
            int ind = slot.index - 5;
            for (int i = 0; i < 10; i++)
            {
                // C# % keeps the sign of the left operand, so the next line adds the length to a
                // negative result.
                ind %= SystemStatus.status.buildingSlotData.Length;
                ind = ind >= 0 ? ind : ind + SystemStatus.status.buildingSlotData.Length;
                SC.System.elysium.architecture.GetSlot(ind).UpdateSlot(true);
                SystemStatus.status.buildingSlotData[ind].isUnlocked = true;
                ind++;
            }

            // Доступные постройки для хаба
            SystemStatus.status.buildingUnlockStatus[0] = false;
            // Opens entries 1, 2 and 3 only; entry 0 was closed just above.
            for (int i = 1; i < 4; i++)
            {
                SystemStatus.status.buildingUnlockStatus[i] = true;
            }
        }
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<Astronaut>())
        {
            if (SC.System.controledObject is Astronaut)
            {
                diods.GreenLightSolid();
            }
        }

        EnergyBox energyBox = collision.gameObject.GetComponent<EnergyBox>();
        // This runs on every physics step while the box stays inside. A box that arrives when
        // energy is full waits in the trigger and is collected once there is room.
        if (energyBox != null && !SystemStatus.CheckEnergyMax())
        {
            SystemStatus.AddEnergy(energyBox.health);
            ResourceInfo.Add(energyBox.transform.position, energyBox.health, GeneralNameSpace.ResourceInfoMode.Energy);
            energyBox.Collect();
        }

        PartsBox partsBox = collision.gameObject.GetComponent<PartsBox>();
        if (partsBox != null && !SystemStatus.CheckPartsMax())
        {
            // Parts are stored as int, so fractional health is truncated (12.7 becomes 12), while
            // the popup shows the unrounded health.
            ResourceInfo.Add(partsBox.transform.position, partsBox.health, GeneralNameSpace.ResourceInfoMode.Parts);
            SystemStatus.AddParts((int)partsBox.health);
            partsBox.Collect();
        }

        Trolley trolley = collision.gameObject.GetComponent<Trolley>();
        if (trolley != null && trolley.hasBox)
        {
            // A trolley's box is unloaded only when the store for its type is not full; otherwise
            // it stays loaded and is tried again next step.
            if (trolley.box is EnergyBox && !SystemStatus.CheckEnergyMax())
            {
                float energy = trolley.UnloadTrolley();
                SystemStatus.AddEnergy(energy);
                ResourceInfo.Add(trolley.transform.position, energy, GeneralNameSpace.ResourceInfoMode.Energy);
            }
            else
            if (trolley.box is PartsBox && !SystemStatus.CheckPartsMax())
            {
                int parts = (int)trolley.UnloadTrolley();
                SystemStatus.AddParts(parts);
                ResourceInfo.Add(trolley.transform.position, parts, GeneralNameSpace.ResourceInfoMode.Parts);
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

    private IEnumerator SignalsAnim()
    {
        // Starts the three rings one second apart, then restarts after the third second. Each ring
        // therefore starts again every 3 s, while its own fade takes at least 2 s.
        StartCoroutine(SignalCircleAnim(signalCircles[0]));
        yield return new WaitForSeconds(1);
        StartCoroutine(SignalCircleAnim(signalCircles[1]));
        yield return new WaitForSeconds(1);
        StartCoroutine(SignalCircleAnim(signalCircles[2]));
        yield return new WaitForSeconds(1);

        StartCoroutine(SignalsAnim());
    }

    private IEnumerator SignalCircleAnim(SpriteRenderer signal)
    {
        signal.color = new Color(1, 1, 1, 1);
        signal.gameObject.transform.localScale = new Vector3(0, 0, 0);

        for (int i = 0; i < 200; i++)
        {
            // Over 200 steps alpha falls from 1 to 0.005 while scale grows from 0 to 0.995. For
            // example, at step 100 both are 0.5.
            signal.color = new Color(1, 1, 1, 0.005f * (200 - i));
            signal.gameObject.transform.localScale = new Vector3(0.005f * i, 0.005f * i, 0);
            // Each wait lasts at least one frame, so the full fade takes 2 s or longer depending
            // on frame rate.
            yield return new WaitForSeconds(0.01f);
        }
    }
}
