/*
 * Fades a blood decal in, keeps it, then removes it. On Start it sorts just above its parent's
 * renderer, or, without one, above 100 using a shared static count. After 2 seconds it is
 * destroyed the moment it is off-screen. Once 20 seconds pass it instead fades out over 3 seconds
 * and is destroyed. Both removal paths here decrement the count for decals without a parent
 * renderer.
 */
using System.Collections;
using UnityEngine;

public class BloodMask : MonoBehaviour
{
    /// <summary>
    /// Raised for each decal without a parent renderer and lowered on its removal. It lifts each
    /// new such decal's order, so with none removed the third gets 103.
    /// </summary>
    public static int COUNTER_ON_PLANET;

    private float timer;
    private SpriteRenderer rnd;
    private SpriteRenderer parentRnd;

    private bool isAnimating;

    void Start()
    {
        rnd = GetComponent<SpriteRenderer>();
        parentRnd = transform.parent.GetComponent<SpriteRenderer>();

        timer = Time.timeSinceLevelLoad;

        if (parentRnd)
        {
            rnd.sortingOrder = parentRnd.sortingOrder + 1;
            rnd.sortingLayerID = parentRnd.sortingLayerID;
        }
        else
        {
            COUNTER_ON_PLANET++;
            rnd.sortingOrder = 100 + COUNTER_ON_PLANET;
        }

        StartCoroutine(AnimColor());
    }

    void FixedUpdate()
    {
        // ReverseAnimColor sets isAnimating, so the fade-out starts only once, and the off-screen
        // check waits until the fade-in ends.
        if (!isAnimating)
        {
            if (Time.timeSinceLevelLoad - timer > 20f)
            {
                StopAllCoroutines();
                StartCoroutine(ReverseAnimColor());
            }
            else if(Time.timeSinceLevelLoad - timer > 2f)
            {
                if (!rnd.isVisible)
                {
                    if (!parentRnd)
                    {
                        COUNTER_ON_PLANET--;
                    }
                    StopAllCoroutines();
                    Destroy(gameObject);
                    // Further fixed steps before the end of the frame must not count it again.
                    enabled = false;
                }
            }
        }
    }

    private IEnumerator AnimColor()
    {
        isAnimating = true;

        float colorCounter = 0f;
        float duration = 0.15f;
        while (colorCounter < duration)
        {
            colorCounter += Time.deltaTime;
            rnd.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 0.9f), colorCounter / duration);
            yield return null;
        }

        isAnimating = false;
    }

    private IEnumerator ReverseAnimColor()
    {
        isAnimating = true;

        float colorCounter = 0f;
        float duration = 3f;
        while (colorCounter < duration)
        {
            colorCounter += Time.deltaTime;
            // Alpha runs from 0.9 down to 0 over the 3 seconds.
            rnd.color = Color.Lerp(new Color(1f, 1f, 1f, 0f), new Color(1f, 1f, 1f, 0.9f), 1f - (colorCounter / duration));
            yield return null;
        }

        if (!parentRnd)
        {
            COUNTER_ON_PLANET--;
        }
        Destroy(gameObject);
    }
}
