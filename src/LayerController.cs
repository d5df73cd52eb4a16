/*
 * Gives each registered space object its own band of sprite sortingOrder values within its sorting
 * layer. Objects are grouped by the layer of their first child SpriteRenderer. Adding an object,
 * or changing which one is controlled, re-sorts that layer by type priority and renumbers every
 * object's band. The controlled object's priority is raised by one so it draws above others of its
 * type. Sprite masks and blood sprites are moved along with their owner's band.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class LayerController {
    SpaceObject spaceObjToFind;
    public Dictionary<string, LayerElements> layers;
    LayerElement controlledElement;
    /// <summary>
    /// Band size. Each object's sprites keep their order modulo 20 as an offset inside the band.
    /// For example, an object at index 3 with a sprite order of 45 gets 3 × 20 + 5 = 65.
    /// </summary>
    int sortingTile = 20;

    public LayerController() {
        layers = new Dictionary<string, LayerElements>();
    }
    public void AddElement(SpaceObject spaceObj) {
        string layer = spaceObj.GetComponentInChildren<SpriteRenderer>(true).sortingLayerName;
        if (layers.ContainsKey(layer)) {
            spaceObjToFind = spaceObj;
            // FindLast returns null when the object is not in the list, and Contains(null) is then
            // false. So an object is added only once.
            LayerElement currentLayerE = layers[layer].elements.FindLast(item => { return item.element == spaceObj; });
            if (!layers[layer].elements.Contains(currentLayerE)) {
                currentLayerE = new LayerElement(spaceObj);
                layers[layer].elements.Add(currentLayerE);
                Sort(layer);
            }
        }
        else {
            layers.Add(layer, new LayerElements());

            LayerElement currentLayerE = new LayerElement(spaceObj);
            layers[layer].elements.Add(currentLayerE);

            Sort(layer);
        }

    }
    public void RemoveElement(SpaceObject spaceObj) {
        string layer = spaceObj.GetComponentInChildren<SpriteRenderer>().sortingLayerName;
        if (layers.ContainsKey(layer)) {
            spaceObjToFind = spaceObj;
            LayerElement currentLayerE = layers[layer].elements.FindLast(item => { return item.element == spaceObj; });
            if (layers[layer].elements.Contains(currentLayerE)) {
                layers[layer].elements.Remove(currentLayerE);
            }
        }
    }

    /// <summary>
    /// The object must already be registered in its layer, or currentLayerE is null and
    /// SetControlledObject throws. The previous controlled element gets its type priority back
    /// before the new one is raised.
    /// </summary>
    public void UpdateControlledElement(SpaceObject spaceObj) {

        string layer = spaceObj.GetComponentInChildren<SpriteRenderer>().sortingLayerName;
        if (layers.ContainsKey(layer)) {
            spaceObjToFind = spaceObj;
            LayerElement currentLayerE = layers[layer].elements.FindLast(item => { return item.element == spaceObj; });
            if (controlledElement != null) {
                controlledElement.SetNormalObject();
            }
            currentLayerE.SetControlledObject();
            controlledElement = currentLayerE;
            Sort(layer);
        }

    }



    /// <summary>
    /// Uses the element count as the band index, which places quickObj's sprites above every band
    /// in its layer. Each sprite's sorting layer must already exist in layers.
    /// </summary>
    public void QuickOnTop(Transform quickObj) {
        SpriteRenderer[] rnds = quickObj.GetComponentsInChildren<SpriteRenderer>(true);
        foreach (SpriteRenderer rnd in rnds) {
            rnd.sortingOrder = layers[rnd.sortingLayerName].elements.Count * sortingTile + rnd.sortingOrder % sortingTile;

        }
    }

    void Sort(string layerName) {
        // Sorts with LayerElement.CompareTo, so lower priorities get lower orders and draw behind.
        // Plants at 5 sit at the back and astronauts at 100 at the front. List.Sort is not stable,
        // so elements with equal priority can swap bands.
        layers[layerName].elements.Sort();

        for (int i = 0; i < layers[layerName].elements.Count; i++) {
            SpriteRenderer[] rnds = layers[layerName].elements[i].element.GetComponentsInChildren<SpriteRenderer>(true);
            foreach (SpriteRenderer rnd in rnds) {
                rnd.sortingOrder = i * sortingTile + rnd.sortingOrder % sortingTile;

            }
            // Fix sprite mask layer

            SpriteMask[] spriteMasks = layers[layerName].elements[i].element.GetComponentsInChildren<SpriteMask>(true);
            foreach (SpriteMask spriteMask in spriteMasks) {
                // The mask's range runs from the parent renderer's order up to 2 above it, which
                // includes the blood sprite placed 1 above.
                spriteMask.isCustomRangeActive = true;
                spriteMask.frontSortingOrder = spriteMask.gameObject.GetComponentInParent<SpriteRenderer>().sortingOrder + 2;
                spriteMask.backSortingOrder = spriteMask.gameObject.GetComponentInParent<SpriteRenderer>().sortingOrder;
            }
            // Fix blood mask layer
            BloodMask[] bloodMasks = layers[layerName].elements[i].element.GetComponentsInChildren<BloodMask>(true);
            foreach (BloodMask bloodMask in bloodMasks) {
                // Blood sprites sit one order above the parent sprite, as BloodMask places them, so
                // they stay in the same block and inside its sprite mask's range.
                bloodMask.GetComponent<SpriteRenderer>().sortingOrder = bloodMask.transform.parent.GetComponentInParent<SpriteRenderer>().sortingOrder + 1;
            }
        }
    }
}


[System.Serializable]
public class LayerElement : System.IComparable<LayerElement> {
    public SpaceObject element;
    public int priority;

    public LayerElement(SpaceObject element) {
        this.element = element;
        priority = SmartPriority(element);
    }

    public int CompareTo(LayerElement other) {
        // Negative when this element sorts first. For example, a plant at 5 against an astronaut
        // at 100 gives -95.
        return priority - other.priority;
    }

    public void SetControlledObject() {
        // Robot 90 becomes 91, which lifts it above other robots but keeps it below
        // trolley-to-astronaut groups ranked higher. Repeated calls keep adding, and
        // SetNormalObject restores the type value.
        priority++;
    }

    public void SetNormalObject() {
        priority = SmartPriority(element);
    }

    int SmartPriority(SpaceObject obj) {
        switch (obj.type) {
            case GeneralNameSpace.SpaceType.Astronaut:
                return 100;
            case GeneralNameSpace.SpaceType.Robot:
                return 90;
            case GeneralNameSpace.SpaceType.Trolley:
                return 70;
            case GeneralNameSpace.SpaceType.PartsBox:
            case GeneralNameSpace.SpaceType.JunkBox:
            case GeneralNameSpace.SpaceType.EnergyBox:
            case GeneralNameSpace.SpaceType.HealthBox:
                return 65;
            case GeneralNameSpace.SpaceType.Rock:
            case GeneralNameSpace.SpaceType.Capsule:
            case GeneralNameSpace.SpaceType.EnergyRock:
                return 60;
            case GeneralNameSpace.SpaceType.Destroyer:
            case GeneralNameSpace.SpaceType.Weaver:
            case GeneralNameSpace.SpaceType.Guard:
            case GeneralNameSpace.SpaceType.Minelayer:
            case GeneralNameSpace.SpaceType.Lounger:
            case GeneralNameSpace.SpaceType.Dragonfly:
            case GeneralNameSpace.SpaceType.ElectroTank:
            case GeneralNameSpace.SpaceType.Mech:
            case GeneralNameSpace.SpaceType.Arachnid:
            case GeneralNameSpace.SpaceType.Racer:
            case GeneralNameSpace.SpaceType.Transporter:
                return 30;
            case GeneralNameSpace.SpaceType.Drone:
            case GeneralNameSpace.SpaceType.Ufo:
            case GeneralNameSpace.SpaceType.Garbage:
            case GeneralNameSpace.SpaceType.TinyMonster:
            case GeneralNameSpace.SpaceType.AlienPistol:
            case GeneralNameSpace.SpaceType.AlienCarabine:
            case GeneralNameSpace.SpaceType.AlienShotgun:
            case GeneralNameSpace.SpaceType.BattleTrain:
            case GeneralNameSpace.SpaceType.Well:
            case GeneralNameSpace.SpaceType.Plate:
                return 25;
            case GeneralNameSpace.SpaceType.BattleTrainGun:
                return 20;
            case GeneralNameSpace.SpaceType.Building:
                return 10;
            case GeneralNameSpace.SpaceType.Portal:
            case GeneralNameSpace.SpaceType.Monolith:
                return 8;
            case GeneralNameSpace.SpaceType.Plant:
                return 5;
            default:
                Debug.LogWarning("Undefinded Layer Element");
                // An unlisted type gets 1000, so it sorts above every listed type.
                return 1000;
        }
    }
}

[System.Serializable]
public class LayerElements {
    public List<LayerElement> elements;
    public LayerElements() {
        elements = new List<LayerElement>();
    }
}
