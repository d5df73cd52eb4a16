using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Attacks astronauts and aliens that stay in the trigger on child 1. The first such body arms the
/// plant: it plays Boom, starts the particle-and-fade coroutine and marks the plant removing. After
/// that, each qualifying owner staying in the trigger takes 90 damage once. The first body is not
/// added during the call that arms the plant, so it is hit on a later stay callback.
/// </summary>
public class ToxicPlant : Plant {
    const float DAMAGE = 90f;
    TriggerHandler damageHandler;
    public List<SpaceObject> hurtedObjects;
    bool isBoom;

    private void Awake() {
    
        type = GeneralNameSpace.SpaceType.Plant;
        animator = GetComponent<Animator>();
        hurtedObjects = new List<SpaceObject>();
     
        // Child 1 must exist and hold the trigger collider. Its stay events come here through a
        // TriggerHandler added at runtime.
        damageHandler = transform.GetChild(1).gameObject.AddComponent<TriggerHandler>();
        damageHandler.TriggerStayed += OnDamageStay;
    }

    private void OnDamageStay(Collider2D collision) {
        SpaceBody body = collision.gameObject.GetComponent<SpaceBody>();
        if (body != null) {
            // Hits are tracked by orginal, so several body parts of one owner share a single hit.
            if (body.orginal is Astronaut || body.orginal is Alien) {
                if (!hurtedObjects.Contains(body.orginal)) {
                    if (!isBoom) {
                        // A plant that is already removing still arms, but it does not restart the
                        // animation or coroutine.
                        if (!isRemoving) {
                            animator.SetTrigger("Boom");
                            StartCoroutine(Boom());
                        }
                        isBoom = true;
                        isRemoving = true;
                    }
                    else {
                        // Passes the plant as source, DAMAGE, and the direction from the plant to
                        // the body.
                        body.GetDamage(new SpaceDamage(this, null, body.transform.position, DAMAGE, 0, (body.transform.position - transform.position).normalized));
                        hurtedObjects.Add(body.orginal);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Plays every child particle system, waits 1 s, fades over 5 s, waits 2 s more and then
    /// destroys the plant, about 8 s in all.
    /// </summary>
    IEnumerator Boom() {

        new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>()).ForEach(item => {
            item.Play();
        });

        yield return new WaitForSeconds(1);
        SpriteRenderer rnd = GetComponent<SpriteRenderer>();
        float counter = 0;
        float duration = 5f;
        while (counter < duration) {
            counter += Time.deltaTime;
            rnd.color = new Color(1, 1, 1, 1 - counter / duration);
            yield return null;
        }

        yield return new WaitForSeconds(2f);

        Destroy(gameObject);
    }
}
