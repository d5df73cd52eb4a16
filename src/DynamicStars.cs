/*
 * Owns a set of spawned stars under a new "Stars" object. StarsUpdate recycles stars that leave a
 * radius around the camera, shifts the rest for parallax and now and then starts a flare on
 * visible ones. StarSign picks a visible star, sorts all stars by distance from it, and hands the
 * spawner a random path through the nearest ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicStars
{
    /// <summary>
    /// Orders stars by x-y distance from a fixed point, nearest first.
    /// </summary>
    public class DynamicStarDistanceComparer : IComparer<DynamicStar>
    {
        Vector2 startStar;

        public DynamicStarDistanceComparer(Vector2 starPos)
        {
            startStar = starPos;
        }

        public int Compare(DynamicStar x, DynamicStar y)
        {
            return Vector2.Distance(startStar, x.transform.position).CompareTo(Vector2.Distance(startStar, y.transform.position));
        }
    }

    DynamicStar[] stars;
    Vector3 previousPosition;
    public DynamicStars(Transform parent, int starsCount)
    {
        GameObject starsParent = new GameObject("Stars");
        starsParent.transform.parent = parent;

        stars = new DynamicStar[starsCount];
        for (int i = 0; i < starsCount; i++)
        {
            stars[i] = SC.System.spawner.CreateDynamicStar(starsParent.transform);
        }
        previousPosition = SC.System.mainCameraT.transform.position;
    }

    public void StarsUpdate()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            float distance = Vector2.Distance(SC.System.mainCameraT.transform.position, stars[i].transform.position);
            // A star beyond AspectDistance + 1 from the camera is placed 1 to 1.1 times
            // AspectDistance away, at a random angle.
            if (distance > SC.System.AspectDistance() + 1f)
            {
                stars[i].transform.position = new Vector3(SC.System.mainCameraT.transform.position.x, SC.System.mainCameraT.transform.position.y, 0) + Quaternion.Euler(0f, 0f, Random.Range(0f, 360f)) * new Vector3(SC.System.AspectDistance() * Random.Range(1f, 1.1f), 0f, 0f);
            }
            else
            {
                Vector3 offset = -stars[i].factor * (previousPosition - SC.System.mainCameraT.transform.position);
                stars[i].transform.position = Vector3.Lerp(stars[i].transform.position, stars[i].transform.position + offset, Time.deltaTime);
                // Roughly a 1% chance per frame for each visible star; StarFlare ignores it while
                // a flare is already running.
                if (Random.value > 0.99f && stars[i].rnd.isVisible)
                {
                    stars[i].StarFlare();
                }
            }
        }
        // Saved after the loop so all stars share one camera delta.
        previousPosition = SC.System.mainCameraT.transform.position;
    }

    public void StarSign()
    {
        // A copy, so sorting leaves the stars array order untouched.
        List<DynamicStar> freePool = new List<DynamicStar>(stars);
        int starIndex = 0;
        // No sign while no star is visible; otherwise loops until a visible star is drawn.
        if (!freePool.Exists(item => item.rnd.isVisible)) return;
        do
        {
            starIndex = Random.Range(0, freePool.Count);
        } while (!freePool[starIndex].rnd.isVisible);
        // Integer overload, so 6, 7 or 8 nearest stars.
        int nearestCount = Random.Range(6, 9);
        // After sorting, index 0 is the chosen star or one at the same distance, and the path
        // draws only from indices below nearestCount.
        freePool.Sort(new DynamicStarDistanceComparer(freePool[starIndex].transform.position));

        // Path length is nearestCount or nearestCount + 1 points.
        int starsLength = Random.Range(nearestCount, nearestCount + 2);
        List<Vector3> starsPositions = new List<Vector3>();
        // Starting at 0 keeps the first point off index 0. Each later point differs from the one
        // before it, but points may repeat otherwise; with nearestCount 6, a path could be 3, 1,
        // 3, 5, 0, 2.
        int previousIndex = 0;
        for (int j = 0; j < starsLength; j++)
        {
            int val;
            do
            {
                val = Random.Range(0, nearestCount);
            } while (val == previousIndex);
            previousIndex = val;
            starsPositions.Add(freePool[val].transform.position);
        }
        SC.System.spawner.CreateStarSign(starsPositions.ToArray());
    }
}
