/*
 * Spawns a background freighter on a circle around the camera and moves it slowly inward. Each one
 * removes itself once it is found off screen at a periodic check.
 */
using UnityEngine;

[System.Serializable]
public class BG_Freighters {
    public GameObject dynamicFreighter;
    public void Create(Transform parentT) {
        GameObject go = GC.main.CreatePrefab(dynamicFreighter);
        go.transform.SetParent(parentT);
        go.AddComponent<BG_Freighter>();
    }
}

public class BG_Freighter : MonoBehaviour {
    SpriteRenderer rnd;
    float speed, counter;

    public void Awake() {
        rnd = GetComponent<SpriteRenderer>();
        // Radius is 1.3 times the camera's AspectDistance, at a random angle around the camera.
        transform.position = new Vector3(GC.main.mainCamera.transform.position.x, GC.main.mainCamera.transform.position.y, 0) +
            Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * new Vector3(GC.main.AspectDistance() * 1.3f, 0, 0);
        Vector2 dir = transform.position - GC.main.mainCamera.transform.position;
        var angle = (Mathf.Atan2(dir.y, dir.x)) * Mathf.Rad2Deg;
        // Local right now points from the camera out to the freighter.
        transform.localRotation = Quaternion.Euler(0, 0, angle);
        speed = Random.Range(0.25f, 0.4f);
    }

    void LateUpdate() {
        // Moving along negative right carries the freighter toward and past the camera.
        transform.position += transform.right * -speed * Time.deltaTime;
        counter += Time.deltaTime;
        // Visibility is checked only every 30 seconds, and the freighter is destroyed only if it
        // is off screen at that moment.
        if (counter > 30) {
            if (!rnd.isVisible) {
                Destroy(gameObject);
                return;
            }
            counter = 0;
        }
    }
}
