/*
 * Plays a two-burst blood particle effect and turns particle hits into blood decals. Init sets up
 * and starts the bursts, plays a sound on about half the calls, and destroys the object after five
 * seconds. On each particle collision, an object with a SpriteRenderer gets one SpriteMask and
 * then a decal sized to its sprite, up to a per-object cap. Objects without a renderer on the
 * Elysium layer get a decal about nine times in ten. The enum picks green or red decals.
 */
using System.Collections.Generic;
using UnityEngine;

public class BloodBoom : MonoBehaviour
{
    public enum BloodExplosionColor
    {
        Green = 0,
        Red = 1,
    }

    public BloodExplosionColor explosionColor;

    private ParticleSystem particles;

    private void Awake()
    {
        particles = GetComponent<ParticleSystem>();
    }

    public void Init(int bloodAmount)
    {
        var emission = particles.emission;
        emission.enabled = true;
        emission.burstCount = 2;
        for (int i = 0; i < 2; i++)
        {
            // Burst i fires at i*0.01 s with bloodAmount/2^i particles: for 40, that is 40 at 0 s
            // and 20 at 0.01 s.
            emission.SetBurst(i, new ParticleSystem.Burst(i * 0.01f, bloodAmount / Mathf.Pow(2f, i)));
        }

        particles.Play();

        if (UnityEngine.Random.value > 0.5f)
        {
            AC.sound.Play(transform.position, "Blood", 0.1f);
        }

        Destroy(gameObject, 5f);
    }

    void OnParticleCollision(GameObject other)
    {
        List<ParticleCollisionEvent> collisionEvents = new List<ParticleCollisionEvent>();
        int numCollisionEvents = particles.GetCollisionEvents(other, collisionEvents);

        // Only the first event's collider is the target, while the decal position comes from the
        // last event's intersection.
        var ren = collisionEvents[0].colliderComponent.gameObject.GetComponent<SpriteRenderer>();
        if (ren != null)
        {
            var bloods = collisionEvents[0].colliderComponent.gameObject.GetComponentsInChildren<BloodMask>();
            var spaceBody = collisionEvents[0].colliderComponent.gameObject.GetComponent<SpaceBody>();
            // The cap is SpaceBody.maxBlood, or 3 when the object has none, and existing BloodMask
            // children count toward it.
            var maxBlood = spaceBody != null ? spaceBody.maxBlood : 3;
            if (bloods.Length < maxBlood)
            {
                if (collisionEvents[0].colliderComponent.gameObject.GetComponent<SpriteMask>() == null)
                {
                    var mask = collisionEvents[0].colliderComponent.gameObject.AddComponent<SpriteMask>();
                    mask.sprite = ren.sprite;
                    // The custom range covers the renderer's own sorting order up to two above it
                    // on the Space layer, so a decal sorted one above the parent, as BloodMask
                    // does, falls inside it.
                    mask.isCustomRangeActive = true;

                    mask.frontSortingLayerID = SortingLayer.NameToID("Space");
                    mask.frontSortingOrder = ren.sortingOrder + 2;

                    mask.backSortingLayerID = SortingLayer.NameToID("Space");
                    mask.backSortingOrder = ren.sortingOrder;
                }

                // Sprite size in world units is pixel width or height over pixels per unit, and
                // the larger of the two is passed to the spawner.
                float r1 = ren.sprite.rect.width / ren.sprite.pixelsPerUnit;
                float r2 = ren.sprite.rect.height / ren.sprite.pixelsPerUnit;
                switch (explosionColor)
                {
                    case BloodExplosionColor.Green:
                        SC.System.spawner.CreateGreenBloodMask(collisionEvents[numCollisionEvents - 1].intersection, collisionEvents[0].colliderComponent.gameObject.transform, Mathf.Max(r1, r2));
                        break;
                    case BloodExplosionColor.Red:
                        SC.System.spawner.CreateRedBloodMask(collisionEvents[numCollisionEvents - 1].intersection, collisionEvents[0].colliderComponent.gameObject.transform, Mathf.Max(r1, r2));
                        break;
                }
            }
        }
        else
        {
            if (other.layer == LayerMask.NameToLayer("Elysium"))
            {
                if (UnityEngine.Random.value > 0.1f)
                {
                    switch (explosionColor)
                    {
                        case BloodExplosionColor.Green:
                            SC.System.spawner.CreateGreenBloodMask(collisionEvents[numCollisionEvents - 1].intersection, other.transform);
                            break;
                        case BloodExplosionColor.Red:
                            SC.System.spawner.CreateRedBloodMask(collisionEvents[numCollisionEvents - 1].intersection, other.transform);
                            break;
                    }
                }
            }
        }
    }
}
