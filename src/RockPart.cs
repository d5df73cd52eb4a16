/*
 * Rock fragment cleaned up after about 10 s. Awake records the time and schedules TryDestroy for
 * 10 s later, which removes the fragment if its sprite is not visible then. Otherwise
 * OnBecameInvisible removes it once it leaves every camera's view after those 10 s.
 */
using UnityEngine;

public class RockPart : GravityObject
{
    float counter;
    private void Awake()
    {
        rb2 = GetComponent<Rigidbody2D>();

        counter = Time.timeSinceLevelLoad;

        Invoke("TryDestroy", 10);
    }
    void TryDestroy()
    {
        if (!GetComponent<SpriteRenderer>().isVisible)
        {
            Destroy(gameObject);
        }
    }
    private void OnBecameInvisible()
    {
        if (Time.timeSinceLevelLoad-counter > 10)
        {
            Destroy(gameObject);
        }
    }
    public void PushRock(Vector2 vector, float force)
    {
        // Same impulse formula as Rock.PushRock.
        rb2.AddForce(vector.normalized * force * Time.fixedDeltaTime, ForceMode2D.Impulse);
    }
}
