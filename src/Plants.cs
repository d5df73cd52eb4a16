/*
 * Spaces candidate positions evenly around the planet and keeps each one with about a 25% chance.
 * Each kept slot takes its factor from the slot kept before it.
 */
using System.Collections.Generic;
using UnityEngine;

public class Plants {

    List<PlantSlot> slots;

    public Plants(Transform plantsTransform, int plantsAmount) {
        slots = new List<PlantSlot>();
        for (int i = 0; i < plantsAmount; i++) {
            if (Random.value > 0.75f) {
                // Rotates a radius-length vector by i × 360 / n + 90 degrees. For example, with n
                // = 8 and i = 2 the angle is 180, which gives local position (-R, 0) and a
                // rotation of 90.
                PlantSlot plantSlot = new GameObject("Plant slot" + i.ToString()) { transform = { parent = plantsTransform, localPosition = Quaternion.Euler(0, 0, i * 360f / plantsAmount + 90f) * new Vector3(SC.ELYSIUM_RADIUS, 0, 0), rotation = Quaternion.Euler(0, 0, i * 360f / plantsAmount % 360f) } }.AddComponent<PlantSlot>();
                if (slots.Count > 0) {
                    // Chains to the previous kept slot, not the previous index, because skipped
                    // positions create no slot.
                    plantSlot.Init(slots[slots.Count - 1]);
                }
                else {
                    plantSlot.Init(null);
                }
                slots.Add(plantSlot);
            }
        }
    }
    public PlantSlot GetSlot(int i) {
        return slots[i];
    }

    public PlantSlot[] GetAllSlots() {
        return slots.ToArray();
    }

    /// <summary>
    /// Removing by index shifts every later slot down by one.
    /// </summary>
    public void RemoveSlot(int i) {
        slots.RemoveAt(i);
    }

    public void RemoveSlot(PlantSlot slot) {
        slots.Remove(slot);
    }
}
