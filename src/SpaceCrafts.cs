/*
 * Spawns one background ship from the inspector-set prefab and parents it under the background's
 * spaceCrafts transform. It gives the ship a random sprite from the array; any index from 0 to
 * Length − 1 can be drawn.
 */
using System;
using UnityEngine;

[Serializable]
public class SpaceCrafts
{
    public GameObject bgSpaceCraft;
    public Sprite[] spaceCraftsSprites;

    public void Create()
    {
        GameObject spaceCraft = SC.System.CreatePrefab(bgSpaceCraft);
        spaceCraft.transform.SetParent(SC.System.background.spaceCrafts);
        spaceCraft.AddComponent<SpaceCraft>().Init(spaceCraftsSprites[UnityEngine.Random.Range(0, spaceCraftsSprites.Length)]);
    }
}
