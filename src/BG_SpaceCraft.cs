/*
 * Spawns small background craft with a random sprite on a circle around the camera. Each craft
 * drifts inward while turning, and every 10 seconds it speeds up, picks a new turn rate, or
 * removes itself once off screen. Init must run before the first LateUpdate, because it fetches
 * the renderers.
 */
using UnityEngine;

[System.Serializable]
public class BG_SpaceCrafts {
    public GameObject dynamicSpaceCraft;
    public Sprite[] spaceCraftsSprites;
    public void Create(Transform parentT) {
        GameObject go = GC.main.CreatePrefab(dynamicSpaceCraft);
        go.transform.SetParent(parentT);
        // Random.Range with ints excludes the upper bound, so any index in the array can be
        // chosen.
        go.AddComponent<BG_SpaceCraft>().Init(spaceCraftsSprites[Random.Range(0, spaceCraftsSprites.Length)]);
    }
}

public class BG_SpaceCraft : MonoBehaviour {
    SpriteRenderer rnd;
    TrailRenderer trail;
    float speed, rotation, counter;

    public void Init(Sprite sprite) {
        trail = GetComponent<TrailRenderer>();
        rnd = GetComponent<SpriteRenderer>();
        rnd.sprite = sprite;
        transform.position = new Vector3(GC.main.mainCamera.transform.position.x, GC.main.mainCamera.transform.position.y, 0) +
            Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * new Vector3(GC.main.AspectDistance() * 1.1f, 0, 0);
        Vector2 dir = transform.position - GC.main.mainCamera.transform.position;
        var angle = (Mathf.Atan2(dir.y, dir.x)) * Mathf.Rad2Deg;
        // The extra 90 degrees turns local up so it points back toward the camera, and LateUpdate
        // moves the craft along up.
        transform.localRotation = Quaternion.Euler(0, 0, angle + 90f);
        speed = Random.Range(1, 2f);
        // Integer Range gives a whole-number turn rate from -30 to 29 degrees per second.
        rotation = Random.Range(-30, 30);
    }

    void LateUpdate() {
        transform.position += transform.up * speed * Time.deltaTime;
        transform.Rotate(Vector3.forward, Time.deltaTime * rotation);
        counter += Time.deltaTime;
        if (counter > 10) {
            // The trail is checked too, so a craft that has left the screen is kept until its
            // trail has also faded from view.
            if (!rnd.isVisible && !trail.isVisible) {
                Destroy(gameObject);
                return;
            }
            counter = 0;
            // Speed only ever grows, by up to 0.5 units per second at each 10 second check.
            speed += Random.Range(0, 0.5f);
            rotation = Random.Range(-30, 30);
        }
    }
}
