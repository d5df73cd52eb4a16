/*
 * Laser projectile fired with a copy of its gun's settings. On a collision it damages a body not
 * owned by the shooter. On a reflectable body or a body-less surface it may spawn one or three new
 * lasers along the reflected direction. Every collision destroys the projectile itself, so a
 * bounce always continues through new instances. reflectCounter travels with each copy, so the
 * whole chain reflects at most settings.reflect times.
 */
using GeneralNameSpace;
using UnityEngine;

public class LaserMissile : WeaponBullet
{
	/// <summary>
	/// Per-projectile copy built in Init, so the changes made here never reach the gun's own
	/// settings.
	/// </summary>
	private LaserGunSettings settings;
	private int reflectCounter;
	private LaserGunSpecial special;

	private void Awake()
	{
		rb2 = GetComponent<Rigidbody2D>();
		rb2.simulated = true;
	}

	public void Init(LaserGunSettings _settings, LaserGunSpecial special, int reflectCounter = 0)
	{
		settings = new LaserGunSettings();
		settings.damage = _settings.damage * (special == LaserGunSpecial.TripleDamage ? 3 : 1);
		// Only the first shot divides speed by fixedDeltaTime; reflected copies receive already
		// scaled settings. With speed 10 and a step of 0.02, 500 is stored, and the impulse below
		// is 500 × 0.02 = 10 either way.
		settings.speed = reflectCounter > 0 ? _settings.speed : _settings.speed * 1 / Time.fixedDeltaTime;
		settings.lifeTime = _settings.lifeTime;
		settings.reflect = _settings.reflect;
		settings.owner = _settings.owner;
		settings.weapon = _settings.weapon;
		// TripleDamage triples damage and raises force by half, rounded: a force of 10 becomes 15.
		settings.forcePower = special == LaserGunSpecial.TripleDamage ? Mathf.RoundToInt(_settings.forcePower * 1.5f) : _settings.forcePower;
		this.reflectCounter = reflectCounter;
		this.special = special;

		// Schedules removal after lifeTime in case the laser never hits anything.
		Destroy(gameObject, settings.lifeTime);
		rb2.AddForce(transform.right * settings.speed * Time.fixedDeltaTime, ForceMode2D.Impulse);
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		SpaceBody body = collision.collider.gameObject.GetComponent<SpaceBody>();
		// A hit on the owner's own body skips damage and reflection but still reaches the final
		// Destroy.
		if (body != null && body.orginal != settings.owner)
		{
			AC.sound.Play(transform.position, "LaserHitTarget" + UnityEngine.Random.Range(0, 10), 1f);
			body.GetDamage(new SpaceDamage(settings.owner, settings.weapon, collision.GetContact(0).point, settings.damage, settings.forcePower, transform.right));
			if (body.reflectable)
			{
				// For example, with reflect at 2 the original (count 0) spawns a copy at 1, that
				// copy spawns one at 2, and the copy at 2 spawns nothing.
				if (reflectCounter < settings.reflect)
				{
					reflectCounter++;
					var newDir = Vector2.Reflect(transform.right, collision.GetContact(0).normal);
					// The reflected direction becomes a z rotation in degrees, so the copy's
					// transform.right points along it.
					var newAngle = Mathf.Atan2(newDir.y, newDir.x) * Mathf.Rad2Deg;

					if (special == LaserGunSpecial.TripleReflect)
					{
						// Spawns three copies spread by up to ±15°, passing Normal so a copy never
						// splits again.
						for (int i = 0; i < 3; i++)
						{
							var laser = Instantiate(settings.weapon.prefab, SC.System.spaceT);
							laser.transform.position = transform.position;
							laser.transform.rotation = Quaternion.Euler(0f, 0f, newAngle + Random.Range(-15f, 15f));
							laser.GetComponent<LaserMissile>().Init((settings - 7) * 0.8f, LaserGunSpecial.Normal, reflectCounter);
						}
					}
					else
					{
						// A single copy with up to ±5° of random spread.
						var laser = Instantiate(settings.weapon.prefab, SC.System.spaceT);
						laser.transform.position = transform.position;
						laser.transform.rotation = Quaternion.Euler(0f, 0f, newAngle + Random.Range(-5f, 5f));
						laser.GetComponent<LaserMissile>().Init(settings, LaserGunSpecial.Normal, reflectCounter);
					}
				}
			}

			rb2.velocity = Vector2.zero;
			Destroy(gameObject);
		}

		// Surfaces without a SpaceBody, such as walls, only reflect and play a plain hit sound;
		// they take no damage.
		if (body == null)
		{
			if (reflectCounter < settings.reflect)
			{
				reflectCounter++;
				AC.sound.Play(transform.position, "LaserHit", 1f);
				var newDir = Vector2.Reflect(transform.right, collision.GetContact(0).normal);
				var newAngle = Mathf.Atan2(newDir.y, newDir.x) * Mathf.Rad2Deg;
				if (special == LaserGunSpecial.TripleReflect)
				{
					for (int i = 0; i < 3; i++)
					{
						var laser = Instantiate(settings.weapon.prefab, SC.System.spaceT);
						laser.transform.position = transform.position;
						laser.transform.rotation = Quaternion.Euler(0f, 0f, newAngle + Random.Range(-15f, 15f));
						laser.GetComponent<LaserMissile>().Init((settings - 7) * 0.8f, LaserGunSpecial.Normal, reflectCounter);
					}
				}
				else
				{
					var laser = Instantiate(settings.weapon.prefab, SC.System.spaceT);
					laser.transform.position = transform.position;
					laser.transform.rotation = Quaternion.Euler(0f, 0f, newAngle + Random.Range(-5f, 5f));
					laser.GetComponent<LaserMissile>().Init(settings, LaserGunSpecial.Normal, reflectCounter);
				}

				Destroy(gameObject);
			}
		}
		// Every collision ends this instance.
		Destroy(gameObject);
	}
}
