/*
 * Fades the sprite in over one second, but only when the given point is within 1.5 aspect
 * distances of the main camera.
 */
using UnityEngine;

public class Area : MonoBehaviour
{
    private SpriteRenderer rnd;

    private void Awake()
    {
        rnd = GetComponent<SpriteRenderer>();
    }

    public void EnableArea(Vector2 position)
    {
        if (Vector2.Distance(position, SC.System.mainCameraT.position) < 1.5 * SC.System.AspectDistance())
        {
            StartCoroutine(AreaEntry());
        }
    }
    private System.Collections.IEnumerator AreaEntry()
    {
        float counter = 0;
        float duration = 1;
        while(counter < duration)
        {
            counter += Time.deltaTime;
            // Alpha rises with elapsed time, so at 0.5 s it is 0.4; the loop stops once counter
            // reaches or passes one second.
            rnd.color = new Color(1, 1, 1, 0.8f * (counter / duration));
            yield return null;
        }
    }
}
