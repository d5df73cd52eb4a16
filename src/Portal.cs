/*
 * Makes a stationary enemy structure that turns to face the elysium when it starts and then, in a
 * repeating coroutine, spawns one of three alien types while the alien count is below the objects
 * limit. Damage reduces health. At zero it plays explosions, updates stats, drops parts boxes,
 * grants XP, clears its UI and destroys itself. Its OnDestroy notifies the Field given in Init.
 */
using UnityEngine;
using System.Collections;
using GeneralNameSpace;
using Assets;

public class Portal : Enemy
{
    public ParticleSystem creationParticle;
    Field field;

    private void Awake()
    {
        type = SpaceType.Portal;

        animator = GetComponent<Animator>();
        // Sets full health to 3000 and grants 250 XP on destruction.
        health = fullHealth = 3000;
        xp = 250;
    }

    public void Init(Field field)
    {
        // Init has to be called before the portal is destroyed, since OnDestroy uses field.
        this.field = field;
    }
    void Start()
    {
        RotateToElysium();

        StartCoroutine(Create());
    }



    void RotateToElysium()
    {
        Vector2 direct = SC.System.elysiumT.transform.position - transform.position;
        float angle = Mathf.Atan2(direct.y, direct.x) * Mathf.Rad2Deg;

        // Adding 90° makes local down point at the elysium. For example, with the elysium straight
        // below, direct = (0, -1), the angle is -90 and z becomes 0. The existing y euler angle is
        // kept.
        transform.rotation = Quaternion.Euler(0, transform.rotation.eulerAngles.y, angle + 90);
    }

    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        // Accept damage
        if (!isDead)
        {
            // Set damage
            health -= dmg.damage;

            // isDead is set on the first lethal hit so later hits are ignored.
            if (health <= 0)
            {
                // Reject damage
                isDead = true;

                // Create explosion and portal effect
                SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
                SC.System.spawner.CreateExplosion(ExplosionType.Huge, creationParticle.transform.position);

                // +1 Portal destroyed
                SystemStatus.status.stats[6]++;

                // Spawn parts
                for (int i = 0, count = Random.Range(2, 4); i < count; i++)
                {
                    // Random.Range(2, 4) on ints gives 2 or 3 boxes, each within 2 units of the
                    // creation particle.
                    SC.System.spawner.Create(SpaceType.PartsBox, (Vector2)creationParticle.transform.position + Random.insideUnitCircle * 2);
                }

                // Disable, remove from UI system
                SC.System.uiController.objectsUI[this].DisableObjectUI();
                SC.System.uiController.RemoveObjectUI(this);

                // Gain exp
                SystemStatus.AddXP(xp);
                ResourceInfo.Add(part.transform.position, xp, ResourceInfoMode.XP);

                Destroy(gameObject);
            }
            else
            {
                // Create simple hit effect
                SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);

                // Set UI
                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();

                // Damage info
                DamageInfo.Add(part.transform.position, dmg.damage.ToString());
            }
        }
    }
    /// <summary>
    /// Waits an integer 15–24 s and spawns only while the alien count is below OBJECTS_LIMIT. It
    /// then restarts itself with a fresh StartCoroutine instead of looping, and Unity stops it when
    /// the object is destroyed.
    /// </summary>
    IEnumerator Create()
    {
        yield return new WaitForSeconds(Random.Range(15, 25));

        if (SC.System.GetAliens(true).Length < SC.OBJECTS_LIMIT)
        {
            animator.SetTrigger("Create");
            creationParticle.Play();

            yield return new WaitForSeconds(1.0f);

            // The int range [0, 3) picks one of the three cases. The spawn point is 2 units along
            // the particle's -up direction.
            switch (Random.Range(0, 3))
            {
                case 0:
                    SC.System.spawner.Create(SpaceType.AlienPistol, creationParticle.transform.position + creationParticle.transform.up * -2.0f);
                    break;
                case 1:
                    SC.System.spawner.Create(SpaceType.AlienCarabine, creationParticle.transform.position + creationParticle.transform.up * -2.0f);
                    break;
                case 2:
                    SC.System.spawner.Create(SpaceType.AlienShotgun, creationParticle.transform.position + creationParticle.transform.up * -2.0f);
                    break;
            }
        }

        StartCoroutine(Create());
    }

    void OnDestroy()
    {
        field.RemoveObject();
    }
}
