/*
 * On start, places a rock at random around the view, gives it a random spin and a slow drift
 * applied each late frame, and derives the factor DynamicRocks uses for parallax.
 */
using UnityEngine;

public class DynamicRock : MonoBehaviour
{
    public SpriteRenderer rnd { get; private set; }
    public float factor { get; private set; }


    private float rotationSpeed;
    private Vector3 positionSpeed;

    private void Start()
    {
        rnd = GetComponent<SpriteRenderer>();
        // The range covers the camera's viewport in world units, read at Start, plus 5 on every
        // side.
        float x = Random.Range(SC.System.mainCamera.ViewportToWorldPoint(new Vector3(0, 0, 0)).x - 5, SC.System.mainCamera.ViewportToWorldPoint(new Vector3(1, 0, 0)).x + 5);

        float y = Random.Range(SC.System.mainCamera.ViewportToWorldPoint(new Vector3(0, 0, 0)).y - 5, SC.System.mainCamera.ViewportToWorldPoint(new Vector3(0, 1, 0)).y + 5);

        transform.position = new Vector3(x, y, 0);

        // Smaller rocks move more. Scale 1.2 gives (2.2 − 1.2) × 5..10 = 5 to 10; a scale above
        // 2.2 gives a negative factor.
        factor = (2.2f - transform.localScale.x) * Random.Range(5f, 10f);
        // Integer overload, so the spin is a whole −50 to 49 degrees per second.
        rotationSpeed = Random.Range(-50, 50);
        positionSpeed = new Vector3(Random.Range(-0.25f, 0.25f), Random.Range(-0.25f, 0.25f), 0);
    }

    private void LateUpdate()
    {
        transform.Rotate(0f, 0f, rotationSpeed * Time.deltaTime);
        transform.position += positionSpeed * Time.deltaTime;   
    }
}
