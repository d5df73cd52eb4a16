/*
 * Places a background star at a random spot around the camera view and, when asked, plays a short
 * flare. The flare fades the sprite out and back in through a coroutine, and a flag stops
 * overlapping runs. StarFlare can only be called after Start has cached the renderer.
 */
using UnityEngine;
using System.Collections;

public class BG_DynamicStar : MonoBehaviour {

    public bool isPlayingAnim { get; private set; }
    public SpriteRenderer rnd { get; private set; }

    public void Start() {
        rnd = GetComponent<SpriteRenderer>();
        // The x and y ranges run from the viewport's left/bottom edge minus 5 world units to its
        // right/top edge plus 5, so stars can also land just off screen.
        float XPos = Random.Range(GC.main.mainCamera.ViewportToWorldPoint(new Vector3(0, 0, 0)).x - 5, GC.main.mainCamera.ViewportToWorldPoint(new Vector3(1, 0, 0)).x + 5);
        float YPos = Random.Range(GC.main.mainCamera.ViewportToWorldPoint(new Vector3(0, 0, 0)).y - 5, GC.main.mainCamera.ViewportToWorldPoint(new Vector3(0, 1, 0)).y + 5);
        transform.position = new Vector3(XPos, YPos, 0);
    }

    public void StarFlare() {
        // Ignores calls while a flare is running, so two coroutines never fight over the colour.
        if (!isPlayingAnim) {
            StartCoroutine(StarFlareAnim());
        }
    }

    private IEnumerator StarFlareAnim() {
        isPlayingAnim = true;
        Color defaultColor = rnd.color;
        Color desiredColor;
        float counter = 0;
        // One random duration is used for both halves, so a 0.8 s timer gives 0.8 s fading out and
        // 0.8 s fading back in.
        float timer = Random.Range(0.5f, 1f);
        while (counter < timer) {
            counter += Time.deltaTime;
            desiredColor = new Color(defaultColor.r, defaultColor.g, defaultColor.b, 1f - counter / timer);
            rnd.color = desiredColor;
            yield return null;
        }

        counter = 0;
        while (counter < timer) {
            counter += Time.deltaTime;
            desiredColor = new Color(defaultColor.r, defaultColor.g, defaultColor.b, counter / timer);
            rnd.color = desiredColor;
            yield return null;
        }
        // Restores the exact starting colour, because the last frame of the loop may leave alpha
        // slightly off.
        rnd.color = defaultColor;
        isPlayingAnim = false;
    }
}
