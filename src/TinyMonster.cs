/*
 * Small creature that walks along Elysium's surface, turning back at random and reacting to
 * damage. On each physics step it rotates to face Elysium, updates isGrounded, pushes in its
 * current direction and, every randomTime seconds, rolls a new direction. On death it clears its
 * UI, spills green blood and has about a 40% chance to leave an energy explosion and an EnergyBox
 * before it is destroyed.
 */
using UnityEngine;
using GeneralNameSpace;

public class TinyMonster : SpaceObject
{
    /// <summary>
    /// Per-instance speed: 1400 plus an integer from -35 to 24, so 1365 to 1424.
    /// </summary>
    private float MOVE_SPEED = 1400;

    /// <summary>
    /// Always 1 or -1.
    /// </summary>
    private int randomDirection;
    /// <summary>
    /// Whole seconds from 10 to 14 between direction rolls.
    /// </summary>
    private int randomTime;
    private float timer;

    public bool isGrounded { get; private set; }
    private void Awake()
    {
        type = SpaceType.TinyMonster;

        health = fullHealth = 150;

        rb2 = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        collider = GetComponent<Collider2D>();

        randomDirection = Random.value > 0.5f ? 1 : -1;
        randomTime = Random.Range(10, 15);

        MOVE_SPEED += Random.Range(-35, 25);

        // Uniform x/y scale keeps the proportions.
        float scale = Random.Range(0.9f, 1.2f);

        transform.localScale = new Vector3(scale, scale, 1);
    }
    private void FixedUpdate()
    {
        FixedRotateToElysium();

        isGrounded = collider.IsTouchingLayers(SC.System.groundLayer);

        Move(new Vector2(randomDirection, 0));

        timer += Time.fixedDeltaTime;

        if (timer > randomTime)
        {
            timer = 0;
            // The new roll matches the old direction half the time, so the walk can go on in the
            // same direction.
            randomDirection = Random.value > 0.5f ? 1 : -1;
        }
    }

    private void FixedRotateToElysium()
    {
        //поворот в сторону Элизиума
        Vector2 dir = SC.System.elysiumT.transform.position - transform.position;

        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

        rb2.SetRotation(angle + 90);
    }
    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (!isDead)
        {
            health -= dmg.damage;

            if (health <= 0)
            {
                isDead = true;
                //отключаем UI
                SC.System.uiController.objectsUI[this].DisableObjectUI();
                SC.System.uiController.RemoveObjectUI(this);
                //эффект смерти
                SC.System.spawner.CreateGreenBlood(part.transform.position, Random.Range(70, 100));

                // True for about 40% of deaths.
                if(Random.value > 0.6f)
                {
                    SC.System.spawner.CreateExplosion(ExplosionType.Energy, transform.position);
                    SC.System.spawner.Create(SpaceType.EnergyBox, transform.position);
                }

                Destroy(gameObject);
            }
            else
            {
                // Blood appears only when the hit carries force.
                if (dmg.forcePower > 0)
                {
                    SC.System.spawner.CreateGreenBlood(part.transform.position, Random.Range(5, 15));
                }

                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                AC.sound.Play(transform.position, "TinyMonsterHit");
            }
        }
        else
        {
            if (dmg.forcePower > 0)
            {
                SC.System.spawner.CreateGreenBlood(part.transform.position, Random.Range(5, 10));
            }
        }
    }
    public void Move(Vector2 move)
    {
        if (isGrounded)
        {
            FaceTo(move.x > 0 ? true : false);

            animator.SetBool("Move", true);
            // transform.right follows the rotation set toward Elysium, so the push runs along the
            // surface.
            rb2.AddForce(transform.right * Mathf.Sign(move.x) * MOVE_SPEED * Time.fixedDeltaTime, ForceMode2D.Force);
        }
    }
    /// <summary>
    /// Move never clears the Move flag, so only Idle stops the walk animation.
    /// </summary>
    public void Idle()
    {
        animator.SetBool("Move", false);
    }
    public void FaceTo(bool right)
    {
        // Mirrors only the first child, around Y, which leaves physics and the root rotation
        // alone.
        transform.GetChild(0).localRotation = Quaternion.Euler(0, right ? 180 : 0, 0);
    }
}
