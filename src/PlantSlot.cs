/*
 * Holds one plant at a point on the planet. Init picks a factor close to the previous slot's
 * factor and then grows a plant from it through the spawner.
 */
using UnityEngine;

public class PlantSlot : MonoBehaviour {
    public Plant plant { get; private set; }
    public float factor;
    public float angle { get; private set; }
   
    public void Init(PlantSlot prevSlot) {
        // Takes the previous factor plus a jitter between -0.1 and 0.1, or a random start for the
        // first slot, then clamps to the range 0 to 1. For example, 0.95 plus 0.08 gives 1.03,
        // which is clamped to 1.
        factor = Random.Range(-0.1f, 0.1f) + (prevSlot != null ? prevSlot.factor : Random.Range(0f, 1f));
        factor = Mathf.Clamp(factor, 0, 1);
        Grow();
    }
    public void Grow() {
        plant = SC.System.spawner.CreatePlant(factor,transform);
        plant.Init(this);
    }
    public void RemoveSlot() {
        plant.Remove();
    }
}
