/*
 * While affectedGravity is set, CustomGravity pushes rb2 toward the centre of elysiumT with force
 * GRAVITY × mass × fixedDeltaTime. A subclass must assign rb2 first.
 */
using UnityEngine;

public class GravityObject : MonoBehaviour {
    [Header("Settings GravityObject")]
    public bool affectedGravity = true;
    protected Rigidbody2D rb2;

    public void CustomGravity() {
        if (affectedGravity) {
            rb2.AddForce((SC.System.elysiumT.position - transform.position).normalized * SC.GRAVITY * rb2.mass * Time.fixedDeltaTime);
        }

    }
}
