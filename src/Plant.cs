/*
 * Holds plants that sit in PlantSlots and fade out when removed. Plant's Remove fades the sprite
 * over 3 s, takes its slot out of the planet's plant list, then destroys the plant and the slot.
 * HealthPlant heals an astronaut who is below full health, once, then fades over 5 s and is
 * destroyed 5 s later. The isRemoving flag blocks a second removal or heal.
 */
using System.Collections;
using UnityEngine;


public class HealthPlant : Plant {
    private void Awake() {
        type = GeneralNameSpace.SpaceType.Plant;
        animator = GetComponent<Animator>();
    }
    private void OnTriggerEnter2D(Collider2D collision) {
        Astronaut ast = collision.gameObject.GetComponent<Astronaut>();

        if (!isRemoving && ast != null && ast.GetPercentHealth() < 1f) {
            animator.SetTrigger("Action");
            isRemoving = true;
            // Adds half of full health. For example, fullHealth 100 adds 50.
            ast.AddHealth(ast.fullHealth * 0.5f);
            // The collider is turned off so the plant cannot heal again.
            GetComponent<Collider2D>().enabled = false;
            GetComponent<ParticleSystem>().Play();
            StartCoroutine(Disappear());
        }
    }

    IEnumerator Disappear() {
        SpriteRenderer rnd = GetComponent<SpriteRenderer>();
        float counter = 0;
        float duration = 5f;
        while (counter < duration) {
            counter += Time.deltaTime;
            rnd.color = new Color(1, 1, 1, 1 - counter / duration);
            yield return null;
        }

        yield return new WaitForSeconds(5f);

        Destroy(gameObject);
    }

}

public class Plant : SpaceObject {
    public PlantSlot slot { get; protected set; }
    protected bool isRemoving;

    private void Awake() {
        type = GeneralNameSpace.SpaceType.Plant;
        animator = GetComponent<Animator>();

        animator.SetFloat("Idle", Random.Range(0f, 1f));
    }
    public void Init(PlantSlot slot) {
        this.slot = slot;
    }

    public void Remove() {
        // The fade starts only once. If starting it throws NullReferenceException, the plant and
        // its slot are destroyed at once instead.
        try {
            if (!isRemoving && gameObject != null) {
                StartCoroutine(Bloom());
            }
        }
        catch (System.NullReferenceException) {
            Destroy(gameObject);
            Destroy(slot.gameObject);
        }
    }

    IEnumerator Bloom() {
        // Set at the start of the fade so later Remove calls and trigger handlers see the plant as
        // already going.
        isRemoving = true;
        SpriteRenderer rnd = transform.GetComponent<SpriteRenderer>();
        float counter = 0;
        float duration = 3f;
        while (counter < duration) {
            counter += Time.deltaTime;
            rnd.color = new Color(1, 1, 1, 1 - counter / duration);
            yield return null;
        }

        // The slot leaves the Plants list before both objects are destroyed, so the list holds no
        // destroyed slots.
        SC.System.elysium.plants.RemoveSlot(this.slot);
        Destroy(gameObject);
        Destroy(slot.gameObject);
    }
}
