/*
 * A background ship. Init gives it a sprite and places it just outside the view at a random angle
 * around the camera. Each late frame it flies along its local up while turning. Every 10 s it is
 * destroyed if neither sprite nor trail is visible; otherwise it speeds up and picks a new turn
 * rate.
 */
using UnityEngine;

public class SpaceCraft : MonoBehaviour
{
    private SpriteRenderer rnd;
    private TrailRenderer trail;
    float speed;
    float rotation;
    float counter;

    /// <summary>
    /// Must run before the first LateUpdate, which uses rnd and trail set here.
    /// </summary>
    public void Init(Sprite sprite)
    {
        trail = GetComponent<TrailRenderer>();
        rnd = GetComponent<SpriteRenderer>();
        rnd.sprite = sprite;
        transform.position = new Vector3(SC.System.mainCameraT.transform.position.x, SC.System.mainCameraT.transform.position.y, 0) + Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f)) * new Vector3(SC.System.AspectDistance() * 1.1f, 0f, 0f);
        Vector2 dir = transform.position - SC.System.mainCameraT.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // The extra 90° turns local up to point at the camera, so the ship starts heading inward
        // at 1 to 2 units per second.
        transform.localRotation = Quaternion.Euler(0f, 0f, angle + 90f);

        speed = UnityEngine.Random.Range(1f, 2f);
        // Integer overload, so the turn rate is a whole −30 to 29 degrees per second.
        rotation = UnityEngine.Random.Range(-30, 30);
    }

    private void LateUpdate()
    {
        transform.position += transform.up * speed * Time.deltaTime;
        transform.Rotate(Vector3.forward, Time.deltaTime * rotation);
        counter += Time.deltaTime;
        if (counter > 10f)
        {
            if (!rnd.isVisible && !trail.isVisible)
            {
                Destroy(gameObject);
                return;
            }
            counter = 0f;
            // Each 10 s check adds 0 to 0.5 to the speed, so surviving ships keep accelerating.
            speed += UnityEngine.Random.Range(0f, 0.5f);
            rotation = UnityEngine.Random.Range(-30, 30);
        }
    }
}
