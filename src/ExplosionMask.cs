/*
 * Explosion decal that sorts above 100 by a shared static count and, when it goes off-screen after
 * being alive more than 10 seconds, lowers the count and destroys itself.
 */
using UnityEngine;

public class ExplosionMask : MonoBehaviour
{
    public static int COUNTER;

    private float timer;
    private SpriteRenderer rnd;

    void Start()
    {
        rnd = GetComponent<SpriteRenderer>();

        timer = Time.timeSinceLevelLoad;

        COUNTER++;
        rnd.sortingOrder = 100 + COUNTER;
    }

    private void OnBecameInvisible()
    {
        if(Time.timeSinceLevelLoad - timer > 10f)
        {
            COUNTER--;
            Destroy(gameObject);
        }
    }
}
