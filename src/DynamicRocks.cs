/*
 * Owns a set of spawned rocks under a new "Rocks" object. On each RocksUpdate, a rock too far from
 * the camera moves back to a ring around it, and every other rock shifts for parallax. The camera
 * position from the last call is kept for the delta.
 */
using UnityEngine;

public class DynamicRocks
{
    DynamicRock[] rocks;
    Vector3 previousPosition;
    public DynamicRocks(Transform parent, int rocksCount)
    {
        GameObject rocksParent = new GameObject("Rocks");
        rocksParent.transform.parent = parent;

        rocks = new DynamicRock[rocksCount];
        for (int i = 0; i < rocksCount; i++)
        {
            rocks[i] = SC.System.spawner.CreateDynamicRock(rocksParent.transform);
        }

        previousPosition = SC.System.mainCameraT.transform.position;
    }

    public void RocksUpdate()
    {
        for (int i = 0; i < rocks.Length; i++)
        {
            float distance = Vector2.Distance(SC.System.mainCameraT.transform.position, rocks[i].transform.position);
            // Distance uses x and y only. A rock beyond AspectDistance + 1 is set exactly
            // AspectDistance from the camera at a random angle, which is inside the limit, so it
            // is not moved again next frame.
            if (distance > SC.System.AspectDistance() + 1f)
            {
                rocks[i].transform.position = new Vector3(SC.System.mainCameraT.transform.position.x, SC.System.mainCameraT.transform.position.y, 0) + Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)) * new Vector3(SC.System.AspectDistance(), 0f, 0f);
            }
            else
            {
                // Parallax as in DynamicObjects: factor × camera movement × deltaTime through
                // Lerp.
                Vector3 offset = -rocks[i].factor * (previousPosition - SC.System.mainCameraT.transform.position);
                rocks[i].transform.position = Vector3.Lerp(rocks[i].transform.position, rocks[i].transform.position + offset, Time.deltaTime);
            }
        }
        // Saved after the loop so all rocks share one camera delta.
        previousPosition = SC.System.mainCameraT.transform.position;
    }
}
