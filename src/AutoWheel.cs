/*
 * Turns this object about Z each physics step by the body's speed times its local-x velocity
 * direction, so it rolls with movement.
 */
using UnityEngine;

public class AutoWheel : MonoBehaviour
{
    private Rigidbody2D rb2;

    /// <summary>
    /// Must run before the first FixedUpdate, which reads rb2 without a check.
    /// </summary>
    public void Init(Rigidbody2D rb2)
    {
        this.rb2 = rb2;
    }

    void FixedUpdate()
    {
        var deltaDir = rb2.transform.InverseTransformDirection(rb2.velocity.normalized);

        transform.Rotate(0f, 0f, Time.fixedDeltaTime * Mathf.Abs(rb2.velocity.magnitude) * -deltaDir.x * 100f);
    }
}
