/*
 * Magnetic projectile that is pulled toward the Elysium transform while spinning. On its first
 * collision or when its lifetime runs out, it explodes in Boom, hides itself and is destroyed a
 * second later. A collision also damages a body that the shooter does not own.
 */
using GeneralNameSpace;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class Magnet : WeaponBullet
{
	private MagneticGunSettings settings;
	private Collider2D coll;
	private SpriteRenderer rnd;
	private bool isBoomed;

	private void Awake()
	{
		rb2 = GetComponent<Rigidbody2D>();
		coll = GetComponent<Collider2D>();
		rnd = GetComponent<SpriteRenderer>();
	}

	public void Init(MagneticGunSettings _settings)
	{
		settings = new MagneticGunSettings();
		settings.damage = _settings.damage;
		// Stored speed is divided by fixedDeltaTime, and the impulse below multiplies it back; a
		// start speed of 8 gives an impulse of 8.
		settings.startSpeed = _settings.startSpeed * 1 / Time.fixedDeltaTime;
		settings.lifeTime = _settings.lifeTime;
		settings.forcePower = _settings.forcePower;
		settings.owner = _settings.owner;
		settings.weapon = _settings.weapon;

		Invoke("Boom", settings.lifeTime);
		rb2.AddForce(transform.right * settings.startSpeed * Time.fixedDeltaTime, ForceMode2D.Impulse);
	}

	private void FixedUpdate()
	{
		// Multiplying by mass makes the pull's acceleration 1.5 × SC.GRAVITY toward the Elysium
		// centre whatever the magnet's mass.
		rb2.AddForce((SC.System.elysiumT.position - transform.position).normalized * SC.GRAVITY * 1.5f * rb2.mass * Time.fixedDeltaTime);
		rb2.rotation += 100 * Time.fixedDeltaTime;
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		SpaceBody body = collision.collider.gameObject.GetComponent<SpaceBody>();
		// isBoomed makes sure only the first contact explodes and deals damage.
		if (!isBoomed)
		{
			// Cancels the lifetime Invoke so Boom can't run a second time.
			CancelInvoke();
			Boom();
			isBoomed = true;
			if (body != null && body.orginal != settings.owner)
			{
				// Pushes the body away from the magnet's centre rather than along its flight path.
				body.GetDamage(new SpaceDamage(settings.owner, settings.weapon, collision.GetContact(0).point, settings.damage, settings.forcePower, (body.transform.position - transform.position).normalized));
			}
		}
	}

	private void Boom()
	{
		AC.sound.Play(transform.position, "ElectricExplosion", 1f);
		// Collider, sprite and light are switched off at once, while the object lives one more
		// second, leaving time for the explosion effect.
		coll.enabled = false;
		rnd.enabled = false;
		GetComponentInChildren<Light2D>().enabled = false;
		rb2.velocity = Vector2.zero;
		settings.startSpeed = 0;
		Destroy(gameObject, 1f);

		SC.System.spawner.CreateExplosion(ExplosionType.Magnetic, transform.position);
	}
}
