/*
 * Mine that falls toward the Elysium transform until it touches the Elysium layer. Two seconds
 * after that contact it freezes in place. When one of the listed hostile types touches it, it
 * deals a fixed heavy hit, spawns a huge explosion and is removed. After 300 seconds of fixed
 * steps it fades out and is destroyed.
 */
using GeneralNameSpace;
using System.Collections;
using UnityEngine;

public class Mina : WeaponBullet
{
	private Collider2D coll;
	private bool isBoomed;
	private bool isSet;
	private bool startSetting;
	/// <summary>
	/// Seconds counted in fixed steps since the mine appeared.
	/// </summary>
	float counter;

	private void Awake()
	{
		rb2 = GetComponent<Rigidbody2D>();
		coll = GetComponent<Collider2D>();
	}
	
	private void FixedUpdate()
	{
		if (!isSet)
		{
			rb2.AddForce((SC.System.elysiumT.position - transform.position).normalized * SC.GRAVITY * 1.5f * rb2.mass * Time.fixedDeltaTime);
		}
		counter += Time.fixedDeltaTime;
		// The check stays true every step from then on.
		if(counter > 300)
		{
			MonoBehaviourExtensions.CustomFadeOut(this, GetComponentsInChildren<SpriteRenderer>(), 1, ()=> { Destroy(gameObject); });
		}
	}

	private void OnCollisionEnter2D(Collision2D collision)
	{
		SpaceBody body = collision.collider.gameObject.GetComponent<SpaceBody>();
		if (!isBoomed && body != null)
		{
			// Only the listed hostile types set the mine off; any other SpaceBody returns at once,
			// so that contact also never starts the setting step below.
			switch (body.orginal.type)
			{
				case SpaceType.AlienPistol:
				case SpaceType.AlienCarabine:
				case SpaceType.AlienShotgun:
				case SpaceType.Weaver:
				case SpaceType.Ufo:
				case SpaceType.Drone:
				case SpaceType.Destroyer:
				case SpaceType.Plate:
				case SpaceType.Garbage:
				case SpaceType.TinyMonster:
				case SpaceType.BattleTrain:
					{
						// A null owner and weapon mark the damage as coming from no shooter, with
						// a fixed 500 damage and 1500 force pushing the body away from the mine.
						body.GetDamage(new SpaceDamage(null, null, collision.GetContact(0).point, 500, 1500, (body.transform.position - transform.position).normalized));
						isBoomed = true;
						SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
						Destroy(gameObject);
						break;
					}
				default:
					return;
			}
		}

		// startSetting ensures that repeated contacts with the Elysium layer start only one Set
		// coroutine.
		if(!startSetting && collision.gameObject.layer == LayerMask.NameToLayer("Elysium"))
		{
			startSetting = true;
			StartCoroutine(Set());
		}
	}

	public void Push(Vector2 direction)
	{
		// A small nudge: the force is scaled by fixedDeltaTime and 10, and the direction is
		// normalised, so only its angle matters.
		rb2.AddForce(direction.normalized * Time.fixedDeltaTime * 10f);
	}

	IEnumerator Set()
	{
		yield return new WaitForSeconds(2);
		isSet = true;
		// Freezing all constraints pins the mine where it rests, and isSet has already switched
		// off the pull.
		rb2.constraints = RigidbodyConstraints2D.FreezeAll;
	}
}
