/*
 * Builds a field of twinkling background stars and flares some of them at random. Create must run
 * before StarsUpdate because StarsUpdate iterates the array that Create fills.
 */
using UnityEngine;

[System.Serializable]
public class BG_DynamicStars 
{
    public GameObject dynamicStar;
    BG_DynamicStar[] stars;
    public void Create(Transform parent, int starsCount)
    {
        GameObject starParent = new GameObject("Stars");
        starParent.transform.parent = parent;
        stars = new BG_DynamicStar[starsCount];
        for (int i = 0; i < starsCount; i++)
        {
            GameObject star = GC.main.CreatePrefab(dynamicStar);
            star.transform.SetParent(starParent.transform);
            stars[i] = star.AddComponent<BG_DynamicStar>();
        }
    }
    public void StarsUpdate()
    {
        for (int i = 0; i < stars.Length; i++)
        {
            // Each star has about a 1% chance per call to flare, and only if its rnd reports
            // visible. With the 700 stars BackgroundMenu creates, that is roughly 7 flares per
            // frame.
            if (Random.value > 0.99f && stars[i].rnd.isVisible)
            {
                stars[i].StarFlare();
            }
        }
    }
}
