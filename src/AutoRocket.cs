/*
 * A homing rocket. Init copies a gun's settings and gives a first push, Start sets a fuse and adds
 * the launch impulse, and FixedUpdate turns it toward the target with torque while thrusting
 * forward. Boom runs when the fuse ends or on the first collision. Start reads the copied
 * settings, so Init must be called first, right after spawning.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class AutoRocket : WeaponBullet
{
    /// <summary>
    /// This is a private copy made in Init, so SetTarget and Boom change only this rocket and not
    /// the gun's settings.
    /// </summary>
    private AutoRocketGunSettings settings;
    
    private BoxCollider2D box;

    private SpriteRenderer rnd;
    
    private Light2D light2D;
    
    private ParticleSystem smoke;

    private bool isBoomed;

    void Awake()
    {
        rb2 = GetComponent<Rigidbody2D>();
        smoke = transform.GetChild(0).GetComponent<ParticleSystem>();
        box = GetComponent<BoxCollider2D>();
        rnd = GetComponent<SpriteRenderer>();
        light2D = GetComponentInChildren<Light2D>();
    }

    void Start()
    {
        Invoke(nameof(Boom), settings.lifeTime);
        // Init divided startSpeed by fixedDeltaTime, so this impulse equals the configured value:
        // 3 / 0.02 = 150, and 150 * 0.02 = 3.
        rb2.AddForce(transform.right * settings.startSpeed * Time.fixedDeltaTime, ForceMode2D.Impulse);
    }

    private void FixedUpdate()
    {
        if (settings.target != null)
        {
            Vector2 dir = settings.target.position - transform.position;
            float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

            // This is the signed heading error on the shorter way round. Facing 350 with the
            // target at 10 gives +20 and a positive torque. Within 1 degree no torque is added.
            float delta = Mathf.DeltaAngle(transform.eulerAngles.z, angle);

            if (Mathf.Abs(delta) > 1)
            {
                rb2.AddTorque(settings.rotationSpeed * Mathf.Sign(delta));
            }
        }

        // The force equals the configured speed each step, because Init divided speed by
        // fixedDeltaTime. Boom sets speed to 0, which stops this thrust.
        rb2.AddForce(transform.right * Time.fixedDeltaTime * settings.speed);
    }

    public void Init(AutoRocketGunSettings _settings)
    {
        settings = new AutoRocketGunSettings();

        settings.damage = _settings.damage;
        settings.speed = _settings.speed * 1f / Time.fixedDeltaTime;
        settings.startSpeed = _settings.startSpeed * 1f / Time.fixedDeltaTime;
        settings.rotationSpeed = _settings.rotationSpeed;
        settings.lifeTime = _settings.lifeTime;
        settings.forcePower = _settings.forcePower;
        settings.boomType = _settings.boomType;
        settings.target = _settings.target;
        settings.owner = _settings.owner;
        settings.weapon = _settings.weapon;

        var smokeMain = smoke.main;
        // The smoke emits for one second less than the rocket lives.
        smokeMain.duration = settings.lifeTime-1f;
        smoke.Play();

        // This adds a kick of one fifth of the configured speed: speed 2 gives an impulse of 0.4.
        rb2.AddForce(transform.right * Time.fixedDeltaTime * settings.speed / 5f, ForceMode2D.Impulse);
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        var body = collision.collider.gameObject.GetComponent<SpaceBody>();

        if (!isBoomed)
        {
            // Any first contact detonates the rocket, even one that does no damage. isBoomed stops
            // later contacts from exploding it again.
            CancelInvoke();
            Boom();
            isBoomed = true;

            if (body != null && body.orginal != settings.owner)
            {
                body.GetDamage(
                    new SpaceDamage(settings.owner, settings.weapon, collision.GetContact(0).point, settings.damage, settings.forcePower, (body.transform.position - transform.position).normalized));   
            }
        }
    }

    private void Boom()
    {
        box.enabled = false;
        rnd.enabled = false;
        light2D.enabled = false;
        rb2.velocity = Vector2.zero;
        settings.speed = 0;
        SC.System.spawner.CreateExplosion(settings.boomType, transform.position);
        Destroy(gameObject, 1f);
    }

    public void SetTarget(Transform target)
    {
        this.settings.target = target;
    }
}
