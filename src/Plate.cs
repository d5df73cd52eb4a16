/*
 * An enemy that stays turned toward Elysium, fades in on Start and initialises the PlateAI on its
 * second child. It exposes force-based movement, angle measurements around the Elysium centre,
 * weapon aiming and a laser line check. On death it pays XP, drops a parts box, removes its UI and
 * AI, and destroys itself. Non-lethal hits are forwarded to the AI's active state.
 */
using System.Collections; 
using System.Collections.Generic;
using UnityEngine; 
using GeneralNameSpace;
using Assets;

public class Plate : Enemy
{
	public PlateAI plateAI { get; private set; }
	private LaserBombGun weapon;
	private const float FLY_SPEED = 15000F;
	public const float SHOT_FREQUENCY = 2;
	private void Awake()
	{
		type = SpaceType.Plate;

		rb2 = GetComponent<Rigidbody2D>();
		sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>(true));
		animator = GetComponent<Animator>(); 
		plateAI = transform.GetChild(1).GetComponent<PlateAI>(); 
		weapon = GetComponentInChildren<LaserBombGun>(true); 

		health = fullHealth = 500;
		xp = 100;
	}
	private void Start()
	{
		// Build starts the fade-in before the weapon and AI are set up with this object.
		Build();
		weapon.SetWeapon(this);
		plateAI.Init(this);
	}
	private void FixedUpdate()
	{
		FixedRotateToElysium();
	}
	public override void GetDamage(SpaceDamage dmg, SpaceBody part) 
	{   
		if (!isDead)
		{ 
			health -= dmg.damage;
			if (health <= 0)
			{
				isDead = true; 

				SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
				SC.System.spawner.CreatePartsExplosion(transform.position, 20, 0.1f);
				SystemStatus.status.stats[7]++;

				SystemStatus.AddXP(xp);
				// The XP popup appears one unit above the part that was hit.
				ResourceInfo.Add(part.transform.position + new Vector3(0, 1, 0), xp, ResourceInfoMode.XP);

				SC.System.spawner.Create(SpaceType.PartsBox, transform.position);

				SC.System.uiController.objectsUI[this].DisableObjectUI();
				SC.System.uiController.RemoveObjectUI(this);
				
				var lights = new List<UnityEngine.Experimental.Rendering.Universal.Light2D>(transform.GetComponentsInChildren<UnityEngine.Experimental.Rendering.Universal.Light2D>());
				lights.ForEach(item => { item.enabled = false; });

				plateAI?.RemoveAI(); 
				Destroy(gameObject);
			} 
			else
			{
				DamageInfo.Add(part.transform.position, dmg.damage.ToString());
				SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
				SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);
				plateAI.activeState?.GetDamage(dmg);
			}
		}
	}

	private void FixedRotateToElysium()
	{
		Vector3 vectorToTarget = SC.System.elysiumT.transform.position - transform.position;
		float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
		rb2.SetRotation(angle + 90);
	}

	private void Build()
	{ 
		sprites.ForEach(item => { item.color = new Color(1, 1, 1, 0); });
		StartCoroutine(FadeIn());
	}


	public void Move(Vector2 move, float speed = 1)
	{
		// Force equals the normalized direction times 15000, times speed, times fixedDeltaTime,
		// which is 300 per call at a 0.02 s step with speed 1. A zero vector normalizes to zero
		// and adds no force.
		rb2.AddForce(move.normalized * FLY_SPEED * speed * Time.fixedDeltaTime, ForceMode2D.Force);
	}
	public void MoveHorizontal(Vector2 move, float speed)
	{
		// Only move.x is used, pushing along the right axis, which is tangent to Elysium because
		// of the body rotation.
		rb2.AddForce(move.x * transform.right * FLY_SPEED * speed * Time.fixedDeltaTime, ForceMode2D.Force);
	}
	public void MoveToAngle(float angle, float speed = 1)
	{
		float delta = DeltaAngle(angle);
		// Mathf.Sign returns 1 for zero, so a delta of exactly 0 still pushes along -right.
		MoveHorizontal(new Vector2(Mathf.Sign(-delta), 0), speed);
	}
	public void MoveToAngle(Vector2 target, float speed = 1)
	{
		Vector2 vectorToTarget = target - (Vector2)SC.System.elysium.transform.position;
		float targetangle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;

		Vector2 vecToMe = transform.position - SC.System.elysium.transform.position;
		float myangle = Mathf.Atan2(vecToMe.y, vecToMe.x) * Mathf.Rad2Deg;

		float angle = Mathf.DeltaAngle(myangle, targetangle);

		MoveHorizontal(new Vector2(Mathf.Sign(-angle), 0), speed);
	}
	public void MoveTo(Vector2 target, float speed = 1)
	{
		Vector2 move = (target - (Vector2)transform.position).normalized;
		Move(move, speed);
	}
	 
	public float DeltaAngle(float angle, bool abs = false)
	{
		// The body z angle plus 90 equals the plate's polar angle around the Elysium centre.
		// Example: at polar angle 30 with a target of 50, delta is 20. MoveToAngle then pushes
		// along -right, the counterclockwise tangent, toward 50.
		float delta = Mathf.DeltaAngle((transform.rotation.eulerAngles.z + 90) % 360, angle);
		return abs ? Mathf.Abs(delta) : delta;
	}
	public float DeltaAngle(Vector3 target, bool abs = false)
	{
		// The same measure, but the target angle is taken from the target's position around the
		// Elysium centre.
		Vector2 vectorToTarget = target - SC.System.elysium.transform.position;
		float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
		float delta = Mathf.DeltaAngle(transform.rotation.eulerAngles.z + 90, angle);
		return abs ? Mathf.Abs(delta) : delta;
	}
	public float DeltaDistance(Vector3 target)
	{
		// Distance in the plane, ignoring z.
		return ((Vector2)(target - transform.position)).magnitude;
	}

	public void TurnGravity(bool on)
	{
		affectedGravity = on;
	}
	public void Idle()
	{
		rb2.velocity = Vector2.zero;
	}

	public bool Aim(Vector2 target)
	{
		// The weapon turns only when the target lies on the side opposite transform.up, the side
		// facing Elysium. Otherwise the weapon is left as it is and false is returned.
		if (Vector3.Dot(transform.up, target - (Vector2)transform.position) < 0)
		{ 
			Vector2 vectorToTarget = target - (Vector2)weapon.transform.position;
			float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
			weapon.transform.rotation = Quaternion.Euler(0, 0, angle);
			return true;
		}
		return false;
	}
	public void Shot()
	{ 
		weapon.Shot();
		AC.sound.Play(transform.position, "PlateShot");
	}
	public bool AimLaser() 
	{
		bool result = false;
		// Casts 20 units along the weapon on laserLayer. The result is true only when the hit's
		// SpaceBody has an orginal of robot or neutral type.
		var hit = Physics2D.Raycast(weapon.transform.position, weapon.transform.right, 20, SC.System.laserLayer);

		if (hit.collider != null)
		{
			SpaceObject hitObject = hit.transform.GetComponent<SpaceBody>()?.orginal;

			if (hitObject != null)
			{
				if (SC.System.IsRobotType(hitObject.type) || SC.System.IsNeutralType(hitObject.type)) { result = true; }
			}
		}

		return result;
	}

	private IEnumerator FadeIn()
	{
		float counter = 0;
		float duration = 2;
		while(counter < duration)
		{
			counter += Time.deltaTime;
			sprites.ForEach(item => { item.color = new Color(1, 1, 1, counter / duration); });
			yield return null;
		} 
		// The last frame can overshoot the duration, so the final pass sets alpha to exactly 1.
		sprites.ForEach(item => { item.color = new Color(1, 1, 1, 1); });
	}
}
