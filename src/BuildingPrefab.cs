/*
 * Serializable data for one buildable type: prefab, menu, art and cost; BuildingSlot reads the
 * menu from it by building index.
 */
using System;
using UnityEngine;

[Serializable]
public class BuildingPrefab
{
    public GameObject prefab;
    public BuildingMenu menu;
    public Sprite image;
    public Sprite thumbnailColor;
    public Sprite thumbnailWhite;
    public float cost;
}
