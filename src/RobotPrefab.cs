using UnityEngine;

[System.Serializable]
public class RobotPrefab
{
    public GameObject[] prefabs;
    public Sprite[] images;
    public Sprite thumbnailColor;
    public Sprite thumbnailWhite;
    /// <summary>
    /// Holds the costs and visuals for one robot kind.
    /// </summary>
    public float cost;
}
