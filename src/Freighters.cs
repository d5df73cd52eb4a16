/*
 * Create instantiates the inspector-set prefab and parents it under the background's spaceCrafts,
 * where Background checks for an existing freighter. It then adds the Freighter component that
 * positions it.
 */
using System;
using UnityEngine;

[Serializable]
public class Freighters
{
    public GameObject freighter;
    public void Create()
    {
        GameObject freighterOBJ = SC.System.CreatePrefab(freighter);
        freighterOBJ.transform.SetParent(SC.System.background.spaceCrafts);
        freighterOBJ.AddComponent<Freighter>();
    }
}
