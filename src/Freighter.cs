/*
 * A slow background ship. When the component is added, it places itself beyond the view at a
 * random angle around the camera and faces away. Each late frame it then moves backward, toward
 * where the camera was. Every 30 s it destroys itself if not visible.
 */
using UnityEngine;

public class Freighter : MonoBehaviour
{
    private SpriteRenderer rnd;
    private float speed;
    private float counter;

    public void Awake()
    {
        rnd = GetComponent<SpriteRenderer>();

        // The radius is 1.3 × AspectDistance. The rotation points local right away from the
        // camera, so moving along −right heads inward at 0.25 to 0.4 units per second.
        transform.position = new Vector3(SC.System.mainCameraT.transform.position.x, SC.System.mainCameraT.transform.position.y, 0) + Quaternion.Euler(0f, 0f, UnityEngine.Random.Range(0f, 360f)) * new Vector3(SC.System.AspectDistance() * 1.3f, 0f, 0f);
        Vector2 dir = transform.position - SC.System.mainCameraT.position;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        transform.localRotation = Quaternion.Euler(0f, 0f, angle);

        speed = UnityEngine.Random.Range(0.25f, 0.4f);
    }

    private void LateUpdate()
    {
        transform.position += transform.right * -speed * Time.deltaTime;
        counter += Time.deltaTime;
        // Visibility is checked only every 30 s, so an unseen freighter can remain up to that long
        // before it is destroyed.
        if (counter > 30f)
        {
            if (!rnd.isVisible)
            {
                Destroy(gameObject);
                return;
            }
            counter = 0f;
        }
    }
}
