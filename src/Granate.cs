/*
 * A grenade. Init copies the settings, starts the fuse and throws it with a random impulse, and
 * FixedUpdate pulls it toward SC.System.elysiumT. Only a hit on another object's SpaceBody
 * detonates it early. Other contacts let it bounce until the fuse runs out.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class Granate : WeaponBullet
{
    private GranateGunSettings settings;
    
    private Collider2D coll;

    private SpriteRenderer rnd;
    
    private bool isBoomed;

    void Awake()
    {
        rb2 = GetComponent<Rigidbody2D>();
        coll = GetComponent<Collider2D>();
        rnd = GetComponent<SpriteRenderer>();
    }

    public void Init(GranateGunSettings _settings)
    {
        settings = new GranateGunSettings();

        settings.damage = _settings.damage;
        // Dividing by fixedDeltaTime here cancels the multiply in the impulse below, so min 3 and
        // max 5 give an impulse between 3 and 5.
        settings.minStartSpeed = _settings.minStartSpeed*(1/Time.fixedDeltaTime);
        settings.maxStartSpeed = _settings.maxStartSpeed*(1/Time.fixedDeltaTime);
        settings.lifeTime = _settings.lifeTime;
        settings.forcePower = _settings.forcePower;
        settings.owner = _settings.owner;
        settings.weapon = _settings.weapon;

        Invoke(nameof(Boom), settings.lifeTime);

        AC.sound.Play(transform.position, "CountDown", 1);
        rb2.AddForce(transform.right*UnityEngine.Random.Range(settings.minStartSpeed, settings.maxStartSpeed)*Time.fixedDeltaTime, ForceMode2D.Impulse);
    }

    private void FixedUpdate()
    {
        // This is a pull toward elysiumT scaled by SC.GRAVITY, 1.5 and the mass, so heavier
        // grenades fall at the same rate.
        var pull = (SC.System.elysiumT.position - transform.position).normalized * SC.GRAVITY;
        rb2.AddForce(pull * (1.5f) * rb2.mass * Time.fixedDeltaTime);
    }
    
    void OnCollisionEnter2D(Collision2D collision)
    {
        var body = collision.collider.gameObject.GetComponent<SpaceBody>();

        if (!isBoomed)
        {
            // Walls and the owner's own parts don't stop the fuse.
            if (body != null && body.orginal != settings.owner)
            {
                CancelInvoke();
                Boom();
                isBoomed = true;
                body.GetDamage(new SpaceDamage(settings.owner, settings.weapon, collision.GetContact(0).point, settings.damage, settings.forcePower, (body.transform.position - transform.position).normalized));
            }
        }
    }

    private void Boom()
    {
        coll.enabled = false;
        rnd.enabled = false;
        GetComponentInChildren<Light2D>().enabled = false;
        rb2.velocity = Vector2.zero;
        Destroy(gameObject, 1f);
        // Grenades always use the Huge explosion type, whatever the settings say.
        SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Huge, transform.position);
    }
}
