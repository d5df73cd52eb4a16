/*
 * Free-flying rock with 300 health that breaks into RockPart pieces. A CollisionHandler on its
 * first child sends impacts to OnDamageEnter. When the rock is airborne and hits a SpaceBody that
 * is neither its own nor another Rock's, it cracks and deals damage that grows with impact speed.
 * Non-lethal hits, and hits after it is dead, only push it.
 */
using GeneralNameSpace;
using UnityEngine;

public class Rock : SpaceObject
{
    private CollisionHandler damageCollision;

    /// <summary>
    /// Damage per unit of impact speed; see the cap in OnDamageEnter.
    /// </summary>
    const float DAMAGE = 100;
    const float FORCE_POWER = 1000;
    private void Awake()
    {
        type = SpaceType.Rock;

        rb2 = GetComponent<Rigidbody2D>();
        collider = GetComponent<Collider2D>();

        rb2.SetRotation(Random.Range(0, 360));

        // Child 0 needs a collider for the impact events.
        damageCollision = transform.GetChild(0).gameObject.AddComponent<CollisionHandler>();
        damageCollision.CollisionEntered += OnDamageEnter;

        gameObject.name = GC.main.localization.GetText("ROCK");

        health = fullHealth = 300;
    }
    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (!isDead)
        {
            health -= dmg.damage;

            if (health <= 0)
            {
                isDead = true;
                RockCrack();
            }
            else
                PushRock(dmg.force, dmg.forcePower);
        }
        else
            PushRock(dmg.force, dmg.forcePower);
    }
    private void RockCrack()
    {
        AC.sound.Play(transform.position, "RockImpact");

        RockPart[] parts = transform.GetComponentsInChildren<RockPart>(true);

        rb2.simulated = false;

        SC.System.spawner.CreateExplosion(ExplosionType.Rock, transform.position);

        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].gameObject.SetActive(true);
            parts[i].transform.SetParent(SC.System.spaceT);
            parts[i].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            parts[i].GetComponent<Rigidbody2D>().simulated = true;

            // Parts are pushed outward with 400, half the force EnergyRock uses.
            parts[i].gameObject.GetComponent<RockPart>().PushRock(parts[i].transform.position - transform.position, 400);
        }

        Destroy(gameObject);
    }
    public void PushRock(Vector2 vector, float force)
    {
        // The impulse is force times fixedDeltaTime along the unit vector; force 1000 with a step
        // of 0.02 gives 20, and a zero vector gives no push.
        rb2.AddForce(vector.normalized * force * Time.fixedDeltaTime, ForceMode2D.Impulse);
    }
    public void Jump(float force, float torque)
    {
        if (collider.IsTouchingLayers(SC.System.groundLayer))
        {
            Vector3 pushDir = transform.position - SC.System.elysium.transform.position;

            rb2.AddForce(force * pushDir.normalized * Time.fixedDeltaTime, ForceMode2D.Impulse);

            rb2.AddTorque(torque);
        }
    }
    private void OnDamageEnter(Collision2D collision)
    {
        // A rock resting on the ground does no impact damage.
        if(!isDead && !collider.IsTouchingLayers(SC.System.groundLayer))
        {
            SpaceBody body = collision.gameObject.GetComponent<SpaceBody>();

            // Skips the rock's own first child SpaceBody and bodies of other rocks.
            if (body != null && body != GetComponentInChildren<SpaceBody>() && !(body.orginal is Rock))
            {
                isDead = true;
                RockCrack();

                // Damage scales with the impact speed and is capped at 10, so it ranges from 0 to
                // 1000.
                body.GetDamage(new SpaceDamage(this, null, collision.GetContact(0).point, DAMAGE * Mathf.Clamp(collision.relativeVelocity.magnitude, 0, 10), FORCE_POWER, (body.transform.position - transform.position).normalized));
            }
        }
    }
}
