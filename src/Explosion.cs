/*
 * On spawn, damages each SpaceBody once per overlapping collider within the damage radius and
 * pushes it away from the center. It then shakes the camera if the camera is within the aspect
 * distance.
 */
using System.Collections.Generic;
using UnityEngine;

public class Explosion : MonoBehaviour
{
    public float radius_damage;
    public float damage;
    public float forcePower;

    void Start()
    {
        ExplosionDamage();
        ExplosionShake();
    }

    private void ExplosionDamage()
    {
        var targets = new List<Collider2D>(Physics2D.OverlapCircleAll(transform.position, radius_damage));
        for (int i = targets.Count - 1; i >= 0; i--)
        {
            var part = targets[i].GetComponent<SpaceBody>();

            if (part != null)
            {
                part.GetDamage(new SpaceDamage(null, null, part.transform.position, damage, forcePower, (part.transform.position - transform.position).normalized));
            }
        }
    }

    private void ExplosionShake()
    {
        var dist = Vector2.Distance(SC.System.mainCameraT.transform.position, transform.position);
        if (dist < SC.System.AspectDistance())
        {
            // Shake falls with distance and is clamped to 0.1–0.3: at a third of the range
            // 1−0.5=0.5 clamps to 0.3, and at 0.6 of it the result is 0.1.
            SC.System.mainCameraControl.SetCameraShake(Mathf.Clamp(1f - 1.5f * (dist / SC.System.AspectDistance()), 0.1f, 0.3f));
        }
    }
}
