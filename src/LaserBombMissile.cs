/*
 * A bouncing bomb. Hitting a surface that has no SpaceBody splits it into three missiles along the
 * reflected direction, until the bounce cap is reached. It damages and explodes on another
 * object's SpaceBody. Split missiles also feel the pull toward elysiumT.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class LaserBombMissile : WeaponBullet
{
    private LaserBombGunSettings settings;
    
    private Collider2D coll;

    private SpriteRenderer rnd;

    /// <summary>
    /// The bounce generation of this missile: 0 for a shot from the gun, and higher for split
    /// copies.
    /// </summary>
    int reflectCounter;

    void Awake()
    {
        rb2 = GetComponent<Rigidbody2D>();
        coll = GetComponent<Collider2D>();
        rnd = GetComponent<SpriteRenderer>();
        rb2.simulated = true;
    }

    private void FixedUpdate()
    {
        if (reflectCounter > 0)
        {
            var pull = (SC.System.elysiumT.position - transform.position).normalized * SC.GRAVITY;
            rb2.AddForce(pull * (1.5f) * rb2.mass * Time.fixedDeltaTime);
        }
    }

    public void Init(LaserBombGunSettings _settings, int reflectCounter = 0)
    {
        settings = new LaserBombGunSettings();

        settings.damage = _settings.damage;
        // Only first-generation missiles scale the speed. Split copies receive the parent's
        // already scaled speed, so speed 4 with step 0.02 becomes 200 once, and every generation
        // gets an impulse of 4.
        settings.speed = reflectCounter > 0 ? _settings.speed : _settings.speed*(1/Time.fixedDeltaTime);
        settings.lifeTime = _settings.lifeTime;
        settings.reflect = _settings.reflect;
        settings.owner = _settings.owner;
        settings.weapon = _settings.weapon;
        settings.forcePower = _settings.forcePower;

        this.reflectCounter = reflectCounter;

        Invoke(nameof(Boom), settings.lifeTime);

        rb2.AddForce(transform.right * settings.speed * Time.fixedDeltaTime, ForceMode2D.Impulse);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        var body = collision.collider.gameObject.GetComponent<SpaceBody>();

        if (body != null && body.orginal != settings.owner)
        {
            // The push runs along the missile's heading, not toward the body.
            body.GetDamage(new SpaceDamage(settings.owner, settings.weapon, collision.GetContact(0).point, settings.damage, settings.forcePower, transform.right));

            CancelInvoke();
            Boom();
        }
        else if (body == null && reflectCounter < settings.reflect)
        {
            reflectCounter++;
            // The reflection uses the missile's facing rather than its velocity.
            var direction = Vector2.Reflect(transform.right, collision.GetContact(0).normal);
            float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
                
            for (int i = 0; i < 3; i++)
            {
                var missile = Instantiate(this.settings.weapon.prefab, SC.System.spaceT);

                missile.transform.position = transform.position;

                // The three copies spread up to 15 degrees either side of the reflected angle.
                missile.transform.rotation = Quaternion.Euler(0, 0, angle + UnityEngine.Random.Range(-15f, 15f));

                missile.GetComponent<LaserBombMissile>().Init(settings, reflectCounter);
            }

            Destroy(gameObject);
        }
        else
        {
            CancelInvoke();
            Boom();
        }
        
        // Every branch ends with this missile destroyed at the end of the frame.
        Destroy(gameObject);
    }

    private void Boom()
    {
        coll.enabled = false;
        rnd.enabled = false;
        GetComponentInChildren<Light2D>().enabled = false;
        rb2.velocity = Vector2.zero;
        Destroy(gameObject, 1f);
        SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Normal, transform.position);
    }
}
