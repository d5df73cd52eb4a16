/*
 * Rocket that thrusts along its facing every physics step and explodes on its first collision or
 * when its lifetime ends. A body not owned by the shooter takes damage. A hit on the Elysium layer
 * instead leaves a crater mask and rock debris. Boom hides the rocket, stops its thrust and
 * destroys it a second later.
 */
using GeneralNameSpace;
using UnityEngine;

public class Rocket : WeaponBullet
{
	private RocketGunSettings settings;

	private BoxCollider2D box;
	private SpriteRenderer rnd;
	private ParticleSystem smoke;

	private bool isBoomed;

	private void Awake()
	{
		rb2 = GetComponent<Rigidbody2D>();
		smoke = transform.GetChild(0).GetComponent<ParticleSystem>();
		box = GetComponent<BoxCollider2D>();
		rnd = GetComponent<SpriteRenderer>();
	}

	private void FixedUpdate()
	{
		// Init has divided speed by fixedDeltaTime, so each step's force equals the configured
		// speed: 5 becomes 250, and 250 × 0.02 = 5.
		rb2.AddForce(transform.right * Time.fixedDeltaTime * settings.speed);
	}

	public void Init(RocketGunSettings _settings)
	{
		settings = new RocketGunSettings();
		settings.damage = _settings.damage;
		settings.speed = _settings.speed * 1 / Time.fixedDeltaTime;
		settings.lifeTime = _settings.lifeTime;
		settings.forcePower = _settings.forcePower;
		settings.owner = _settings.owner;
		settings.weapon = _settings.weapon;

		var smokeMain = smoke.main;
		// The smoke stops emitting one second before the rocket explodes.
		smokeMain.duration = settings.lifeTime - 1f;
		smoke.Play();
		Invoke("Boom", settings.lifeTime);
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		SpaceBody body = collision.collider.gameObject.GetComponent<SpaceBody>();
		if (!isBoomed)
		{
			// Cancels the lifetime Invoke; isBoomed limits the explosion to the first contact.
			CancelInvoke();
			Boom();
			isBoomed = true;

			if (body != null && body.orginal != settings.owner)
			{
				body.GetDamage(new SpaceDamage(settings.owner, settings.weapon, collision.GetContact(0).point, settings.damage, settings.forcePower, (body.transform.position - transform.position).normalized));
			}
			else
			{
				if (collision.gameObject.layer == LayerMask.NameToLayer("Elysium"))
				{
					var offset = transform.position - collision.gameObject.transform.position;
					// The angle from the Elysium centre to the rocket, minus 90, turns the mask's
					// up axis outward. With the rocket straight above, atan2 gives 90, so the
					// angle is 0 and the mask sits 0.3 below the contact point.
					var newAngle = Mathf.Atan2(offset.y, offset.x) * Mathf.Rad2Deg - 90;

					SC.System.spawner.CreateExplosionMask(collision.contacts[0].point +
					(Vector2)(Quaternion.Euler(0f, 0f, newAngle) * new Vector2(0f, -0.3f)), Quaternion.Euler(0, 0, newAngle), collision.gameObject.transform);
					SC.System.spawner.CreateExplosion(ExplosionType.Rock, transform.position);
				}
			}
		}
	}

	private void Boom()
	{
		box.enabled = false;
		rnd.enabled = false;
		rb2.velocity = Vector2.zero;
		// Zeroing the per-rocket speed stops the thrust in FixedUpdate during the last second.
		settings.speed = 0;
		Destroy(gameObject, 1f);

		SC.System.spawner.CreateExplosion(ExplosionType.Normal, transform.position);
	}
}
