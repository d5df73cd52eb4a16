/*
 * Inspector data for one kind of robot: prefab variants, images, thumbnails and a cost.
 */
using UnityEngine;

[System.Serializable]
public class RobotPrefab
{
    public GameObject[] prefabs;
    public Sprite[] images;
    public Sprite thumbnailColor;
    public Sprite thumbnailWhite;
    public float cost;
}
