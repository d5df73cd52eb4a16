/*
 * Pushable cart that a Robot owner uses to carry one Box. Each physics step it turns to face
 * Elysium and drives its Move animation from speed. A child trigger reports overlaps to
 * OnInteract, which picks up the box named by the owner's LoadTask and hands the owner a Collect
 * task. UnloadTrolley returns the box health and clears it. When damage kills the cart, it
 * explodes and releases an effect matching the carried box type.
 */
using System.Collections.Generic;
using UnityEngine;

public class Trolley : SpaceObject
{
    public Robot owner
    {
        get;
        private set;
    }

	public bool hasBox
	{
		get;
		private set;
	}

    private TriggerHandler interactions;

    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.Trolley;

        rb2 = GetComponent<Rigidbody2D>();
        // Child 0 holds the animated visuals, and its last child shows the box sprite; child 1 is
        // the interaction trigger.
        animator = transform.GetChild(0).GetComponent<Animator>();
        collider = GetComponent<CapsuleCollider2D>();

        interactions = transform.GetChild(1).gameObject.AddComponent<TriggerHandler>();
        interactions.TriggerStayed += OnInteract;

        FixedRotateToElysium();
    }

    void Start()
    {
    }

    private void FixedUpdate()
    {
        FixedRotateToElysium();
        animator.SetBool("Move", rb2.velocity.magnitude > 0.1f );
    }

    public void FixedRotateToElysium()
    {
        var dir = (Vector2)(SC.System.elysiumT.transform.position - transform.position);

        var angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

        // Same +90 offset as the angle math puts local −Y toward Elysium, set through the
        // Rigidbody2D rather than the transform.
        rb2.SetRotation(angle + 90f);
    }

    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (!isDead)
        {
            health -= dmg.damage;

            if (health <= 0)
            {
                isDead = true;

                SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Normal, transform.position);
                SC.System.spawner.CreatePartsExplosion(transform.position, 20);

                if (hasBox)
                {
                    switch (box.type) {
                        case GeneralNameSpace.SpaceType.HealthBox:
                            SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Health, transform.position);

                            // Health box: each Astronaut behind a PlayerBody-layer collider within
                            // 2 units regains 5–10% of full health, once per overlapping collider.
                            var targets = new List<Collider2D>(Physics2D.OverlapCircleAll(transform.position, 2f, LayerMask.GetMask("PlayerBody")));
                            for(int i = 0; i < targets.Count; i++)
                            {
                                var targetAstro = targets[i].gameObject.GetComponent<SpaceBody>()?.orginal as Astronaut;
                                if (targetAstro != null)
                                {
                                    targetAstro.AddHealth(targetAstro.fullHealth * Random.Range(0.05f, 0.1f));
                                }
                            }
                            break;
                        case GeneralNameSpace.SpaceType.EnergyBox:
                            SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Energy, transform.position);
                            break;
                        case GeneralNameSpace.SpaceType.PartsBox:
                            SC.System.spawner.CreatePartsExplosion(transform.position, 20);
                            break;
                    }
                }

                SC.System.uiController.objectsUI[this]?.DisableObjectUI();

                Destroy(gameObject);
            }
            else
            {
                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();

                animator.SetTrigger("Push");
            }
        }
    }

    public void Push(Vector2 vector)
    {

        // Only the x part of vector is used, along the cart's local right and scaled by the fixed
        // step, and Right gets the opposite sign.
        rb2.AddForce(vector.x * transform.right * Time.fixedDeltaTime, ForceMode2D.Force);
        animator.SetFloat("Right", Mathf.Sign(-vector.x));
        animator.SetBool("Move", true);
    }

    public void SetOwner(Robot robot)
    {
        owner = robot;
    }

    public void ResetOwner()
    {
        owner = null;
    }

    /// <summary>
    /// Reads box.health before clearing, so it needs a loaded box; BoxStatusUpdate then hides the
    /// sprite because hasBox is false.
    /// </summary>
    public float UnloadTrolley()
    {
        var res = box.health;

        hasBox = false;
        box = null;

        BoxStatusUpdate(null);

        return res;
    }

    public Box box;

    private void BoxStatusUpdate(Sprite sprite)
    {
        // The box sprite object is active only while hasBox is set, and passing null clears its
        // sprite.
        transform.GetChild(0).GetChild(transform.GetChild(0).childCount - 1).gameObject.SetActive(hasBox);
        transform.GetChild(0).GetChild(transform.GetChild(0).childCount - 1).gameObject.GetComponent<SpriteRenderer>().sprite = sprite;
    }

    void OnInteract(Collider2D collision)
    {
        // Pickup needs an owner, an empty cart and the touched object to be the very Box named by
        // the owner's current LoadTask.
        if (owner != null && !hasBox)
        {
            var box = collision.gameObject.GetComponent<SpaceObject>();
            if (box != null && box is Box && owner.robotAI.task is LoadTask loadTask && loadTask.box == box)
            {
                hasBox = true;
                this.box = box as Box;

                AC.sound.Play(transform.position, "Collect");

                // Registering first lets GetTask find the Collect task for this cart, which is
                // given to the owner only if found.
                SC.System.robotsAI.RegisterNewTask(this, GeneralNameSpace.AITaskType.Collect);

                var collectTask = SC.System.robotsAI.GetTask(this, GeneralNameSpace.AITaskType.Collect);
                if (collectTask != null)
                {
                    SC.System.robotsAI.AssignTask(owner.robotAI, collectTask);
                }
                
                (box as Box).Collect();

                BoxStatusUpdate(this.box.GetComponentInChildren<SpriteRenderer>().sprite);
            }
        }
    }
}
