/*
 * A background star that places itself at random around the view on start, derives its parallax
 * factor from its scale, and can play a flare that fades it out and back in. DynamicStars calls
 * StarFlare and reads factor and rnd.
 */
using System.Collections;
using UnityEngine;

public class DynamicStar : MonoBehaviour
{
    public SpriteRenderer rnd { get; private set; }
    public float factor { get; private set; }
    public bool isPlayingAnim { get; private set; }

    public void Start()
    {
        rnd = GetComponent<SpriteRenderer>();
        float x = Random.Range(SC.System.mainCamera.ViewportToWorldPoint(new Vector3(0, 0, 0)).x - 5, SC.System.mainCamera.ViewportToWorldPoint(new Vector3(1, 0, 0)).x + 5);

        float y = Random.Range(SC.System.mainCamera.ViewportToWorldPoint(new Vector3(0, 0, 0)).y - 5, SC.System.mainCamera.ViewportToWorldPoint(new Vector3(0, 1, 0)).y + 5);

        transform.position = new Vector3(x, y, 0);

        // Smaller stars move more; scale 1 gives (2.2 − 1) × 20 = 24.
        factor = (2.2f - transform.localScale.x) * 20;
    }

    public void StarFlare()
    {
        // The flag keeps a second flare from starting while one runs.
        if(!isPlayingAnim)
            StartCoroutine(FlareCoroutine());
    }

    /// <summary>
    /// Coroutine of start star flare
    /// </summary>
    IEnumerator FlareCoroutine()
    {
        isPlayingAnim = true;
        // The color is restored at the end, so the star's own alpha returns after the ramps, which
        // run from 1 to 0 and then 0 to 1 whatever that alpha was.
        Color defaultColor = rnd.color;
        float counter = 0f;
        // Both halves use the same random length of 0.5 to 1 s, so a full flare lasts 1 to 2 s.
        float duration = Random.Range(0.5f, 1f);
        while (counter < duration)
        {
            counter += Time.deltaTime;
            rnd.color = new Color(defaultColor.r, defaultColor.g, defaultColor.b, 1f - counter / duration);
            yield return null;
        }
        counter = 0f;
        while (counter < duration)
        {
            counter += Time.deltaTime;
            rnd.color = new Color(defaultColor.r, defaultColor.g, defaultColor.b, counter / duration);
            yield return null;
        }
        rnd.color = defaultColor;
        isPlayingAnim = false;
    }
}
