/*
 * Drives a controllable machine that always stands turned toward the Elysium centre. It moves
 * sideways along the surface under a clamped force, aims a reflector light and lays mines on a
 * cooldown, paying for both from its energy tank. Control runs through activeAnim. Enable sets
 * Waiting, Activate starts the Activating animation, and Activating switches to Idle once the clip
 * named "Idle" plays. Accelerate and Idle then toggle between Idle and Moving, and Disable returns
 * to Waiting and spawns an astronaut. Damage and energy changes refresh the status panel while
 * this machine is controlled, and its world object UI otherwise.
 */
using UnityEngine; 
using GeneralNameSpace;
using System.Collections;
using System.Collections.Generic; 

public class MineLayer : ControlableMachine
{
	#region Variables
	/// <summary>
	/// Written by this class's own methods and read by the input component on every physics step to
	/// decide which calls it makes.
	/// </summary>
	public AnimState activeAnim; 
	private List<ParticleSystem> exhaustsPipes;
	private UnityEngine.Experimental.Rendering.Universal.Light2D ambientLight;
	/// <summary>
	/// MOVE_COST is drained per second while steering, because it is multiplied by Time.deltaTime.
	/// SHOT_COST is paid once per mine, TANK becomes fullEnergy, and MINA_FREQUENCY is the number
	/// of seconds minaTimer must exceed before another mine.
	/// </summary>
	private const float MAX_FORCE = 2100f, ACCELERATION = 5000f, TANK = 300f, MINA_FREQUENCY = 5f, SHOT_COST = 30f, MOVE_COST = 3f;
	/// <summary>
	/// Force magnitude that builds up or decays over physics steps instead of being set directly;
	/// Accelerate keeps it between 0 and MAX_FORCE.
	/// </summary>
	public float acceleration;
	private float minaTimer;
	[Header("ELEMENTS")]
	public Transform reflector;  
	public UnityEngine.Experimental.Rendering.Universal.Light2D reflectorLight2D;
	public AudioSource engineSound;
	public Transform minaPos;
	#endregion

	#region Properties
	public string activeAnimState { get { return animator.GetCurrentAnimatorClipInfo(0)[0].clip.name; } }
	public bool isRight { get; private set; }
	#endregion

	#region Nativies
	private void Awake()
	{
		#region Components
		type = SpaceType.Minelayer;
		rb2 = GetComponent<Rigidbody2D>();
		sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());
		animator = GetComponent<Animator>();
		animator.SetLayerWeight(2, 1);
		exhaustsPipes = new List<ParticleSystem>(GetComponentsInChildren<ParticleSystem>());
		ambientLight = GetComponent<UnityEngine.Experimental.Rendering.Universal.Light2D>();
		// Both lights stay off until Activating sees the Idle clip.
		ambientLight.enabled = false;
		#endregion

		reflectorLight2D.enabled = false;
		statusUI = SC.System.uiController.uniStatus;

		// Health and its maximum both start at 2000; energy capacity comes from TANK.
		health = fullHealth = 2000;
		fullEnergy = TANK; 
	}   
	private void FixedUpdate()
	{ 
		// The timer keeps growing until Mina resets it, so the first mine needs more than 5
		// seconds since spawn.
		minaTimer += Time.fixedDeltaTime; 
		FixedRotateToElysium();

		if (SC.System.controledObject == this)
		{
			// The horizontal camera offset is speed times 1.5, signed against the facing and
			// clamped to ±5. Facing right at speed 2 gives -3; at speed 4 it gives -6, clamped to
			// -5. The vertical offset is fixed at -3.
			SC.System.mainCameraControl.SetDynamicOffset(new Vector2(Mathf.Clamp(rb2.velocity.magnitude * 1.5f * (isRight ? -1 : 1), -5, 5), -3));
		}
	}
	#endregion

	#region Functions  
	private void FixedRotateToElysium()
	{
		Vector3 vectorToTarget = SC.System.elysiumT.transform.position - transform.position;
		float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
		// Rotating to the target angle plus 90 degrees leaves the local up axis pointing away from
		// the Elysium centre and the right axis running along the surface.
		rb2.SetRotation(angle + 90);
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
				SC.System.spawner.CreatePartsExplosion(transform.position, 100, 0.4f);

				// Marks this machine's saved entry, found through dataIndex, as inactive.
				SystemStatus.status.machinesData[dataIndex].isActive = false;
				if (this == SC.System.controledObject)
				{
					// While controlled, Disable hands control to a freshly spawned astronaut
					// before the object is destroyed.
					Disable();
					SC.System.uiController.BrokenGlassEffect();
					SC.System.mainCameraControl.SetCameraShake(0.15f);
				}
				else { SC.System.uiController.objectsUI[this].DisableObjectUI(); }

				Destroy(gameObject);
			}
			else
			{
				if (SC.System.controledObject == this)
				{
					(statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy());
					SC.System.uiController.BrokenGlassEffect();
					SC.System.mainCameraControl.SetCameraShake(0.15f);
				}
				else if (!SC.System.uiController.machineDialog.CheckMachine(this))
				{
					SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
				}

				SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);

				// Only alien senders whose weapon is not anonymous are registered with the robots
				// AI as a target to destroy.
				if (dmg.sender && SC.System.IsAlienType(dmg.sender.type) && !dmg.weapon.isAnonymous)
				{ SC.System.robotsAI.RegisterNewTask(dmg.sender, AITaskType.Destroy); }

				// Below 20 percent of full health, which is 400 of 2000, the machine calls Repair
				// after every hit.
				if (GetPercentHealth() < 0.2F) { Repair(); }
			}
		}
	}
	public override void AddEnergy(float value)
	{
		energy += value;
		// Negative values also go through here, and the clamp keeps energy at 0 or more and at
		// most fullEnergy.
		energy = Mathf.Clamp(energy, 0, fullEnergy);

		if (SC.System.controledObject == this)
		{ (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy()); }
		else { SC.System.uiController.objectsUI[this]?.UpdateObjectUI(); }
	}

	public override void Enable()
	{
		SC.System.RunMineLayer(this);
		activeAnim = AnimState.Waiting;
		// isReady is set back to true only by the delayed callback in Disable.
		isReady = false;
	}
	/// <summary>
	/// Resets movement, animation, exhausts, sound and lights. It fades the status UI and hands
	/// control to a new astronaut at this position. isReady becomes true 2 seconds later.
	/// </summary>
	public void Disable()
	{
		acceleration = 0;
		activeAnim = AnimState.Waiting;

		animator.ResetTrigger("Activate");
		animator.SetTrigger("Disactivate");

		animator.SetBool("Accelerate", false);
		animator.SetBool("Brake", false);

		exhaustsPipes.ForEach(item => { item.Stop(); });
		AC.sound.Play(transform.position, "MachineDeActivation");
		if (engineSound.isPlaying) { engineSound.Stop(); }

		animator.SetFloat("LightAngle", 0);

		animator.SetLayerWeight(0, 1);
		animator.SetLayerWeight(1, 0);

		ambientLight.enabled = false;
		reflectorLight2D.enabled = false;

		(statusUI as FadeStatusUI).FadeOutUI();
		SC.System.RunAstronaut(SC.System.spawner.CreateAstronaut(transform.position)); 
		this.CustomInvoke(() => 
		{
			isReady = true; 
		}, 2);
	}
	public void Activate()
	{
		animator.SetTrigger("Activate");
		animator.SetFloat("LightAngle", 0);
		activeAnim = AnimState.Activating;
		AC.sound.Play(transform.position, "MachineActivation");
		// The engine loop starts one second after the activation sound.
		this.CustomInvoke(() => 
		{
			if (!engineSound.isPlaying) { engineSound.Play(); }
		}, 1); 
	}
	/// <summary>
	/// Polled on every physics step by the input while in Activating; nothing changes until the
	/// animator reports the "Idle" clip.
	/// </summary>
	public void Activating()
	{
		if (activeAnimState == "Idle")
		{ 
			activeAnim = AnimState.Idle; 
			ambientLight.enabled = true;
			reflectorLight2D.enabled = true;
		}
	}
	/// <summary>
	/// Steering in the facing direction adds ACCELERATION times fixedDeltaTime. At a 0.02 s step
	/// that is 100 per step, so MAX_FORCE of 2100 is reached in 21 steps. Steering the other way
	/// brakes by 3000 per second while moving; if speed is below 0.1, the machine turns around
	/// instead. With no input, acceleration decays by 1000 per second.
	/// </summary>
	public void Accelerate(Vector2 move) 
	{ 
		if (energy > MOVE_COST)
		{
			if (Mathf.Abs(move.x) > 0.01f)
			{
				energy -= MOVE_COST * Time.deltaTime;
				if(SC.System.controledObject == this) { (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy()); }

				if ((Mathf.Sign(move.x) > 0) == isRight)
				{
					acceleration += ACCELERATION * Time.fixedDeltaTime;
					animator.SetBool("Accelerate", true);
					activeAnim = AnimState.Moving;

					exhaustsPipes.ForEach(item => { item.Play(); });
				}
				else if (rb2.velocity.magnitude < 0.1F) { FaceTo(move.x > 0); }
				else {  acceleration -= 3000f * Time.fixedDeltaTime;  }
			}
			else
			{
				animator.SetBool("Accelerate", false);
				acceleration -= ACCELERATION * 0.2f * Time.fixedDeltaTime;
				exhaustsPipes.ForEach(item => { item.Stop(); });
				activeAnim = AnimState.Idle;
			}
		}
		else
		{
			// When the tank is at or below MOVE_COST, the machine shuts down. It is refuelled from
			// the system's energy only if that exceeds SHOT_COST.
			Disable();
			if (SystemStatus.status.energy > SHOT_COST)
			{ EmergencyTanking(); }
		}

		acceleration = Mathf.Clamp(acceleration, 0, MAX_FORCE);
		// Force runs along the surface tangent, with its sign taken from the facing.
		rb2.AddForce(transform.right * acceleration * (isRight ? 1 : -1) * Time.fixedDeltaTime, ForceMode2D.Force);

		// Pitch is a random 0.8 to 0.9 plus a quarter of the input strength, capped at 0.25, so
		// full input adds 0.25.
		engineSound.pitch = Random.Range(0.8f, 0.9f) + Mathf.Clamp(Mathf.Abs(move.x) / 4, 0f, 0.25f);
	}
	public void Idle()
	{
		animator.SetBool("Accelerate", false);
		exhaustsPipes.ForEach(item => { item.Stop(); });
		activeAnim = AnimState.Idle;
	}
	public void FaceTo(bool right)
	{
		isRight = right;  
		// The first child is mirrored by a 180 degree Y rotation when facing right.
		transform.GetChild(0).localRotation = Quaternion.Euler(0f, right ? 180f : 0f, 0f);
	}
	public void Light(Vector2 target)
	{ 
		// The dot product tells whether the target lies behind the body's right axis. In that case
		// the vector is reversed and the angle negated, so LightAngle stays relative to the body
		// rotation; Mathf.DeltaAngle gives the signed shortest difference.
		if (Vector3.Dot(transform.right, target - (Vector2)transform.position) < 0)
		{
			Vector2 vectorToTarget = (Vector2)reflector.position - target;
			float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * 180 / Mathf.PI;
			angle = -Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z);
			animator.SetLayerWeight(0, 1);
			animator.SetLayerWeight(1, 1);
			animator.SetFloat("LightAngle", angle);
		}
		else
		{
			Vector2 vectorToTarget = target - (Vector2)reflector.position;
			float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * 180 / Mathf.PI;
			angle = Mathf.DeltaAngle(angle, transform.rotation.eulerAngles.z);
			animator.SetLayerWeight(0, 1);
			animator.SetLayerWeight(1, 1);
			animator.SetFloat("LightAngle", angle);
		}

		// The cone is sized from the distance to the mouse pointer, not to target. At distance 15:
		// inner angle 20, outer 30, radii 15 and 20. At distance 0 the angles clamp to 30 and 50,
		// with radii 10 and 15.
		float distance = Vector2.Distance(reflector.position, SC.System.MousePos());
		reflectorLight2D.pointLightInnerAngle = Mathf.Clamp(50 - 30 * (distance/15), 5, 30);
		reflectorLight2D.pointLightOuterAngle = Mathf.Clamp(70 - 40 * (distance / 15), 10, 50);
		reflectorLight2D.pointLightInnerRadius = Mathf.Clamp(10 + 5 * (distance / 15), 5, 30);
		reflectorLight2D.pointLightOuterRadius = Mathf.Clamp(15 + 5 * (distance / 15), 5, 50);
	}
	public void Mina()
	{
		// Energy and the cooldown are spent immediately, while the mine itself appears one second
		// later from LayMina.
		if (minaTimer > MINA_FREQUENCY && energy >= SHOT_COST)
		{
			energy -= SHOT_COST;
			if (SC.System.controledObject == this)
			{ (statusUI as FadeStatusUI).SetHealthEnergy(GetPercentHealth(), GetPercentEnergy()); }

			minaTimer = 0;
			StartCoroutine(LayMina());
		}
	}
	private void CreateMina()
	{
		Mina mina = SC.System.spawner.CreateMina(minaPos.position);
		mina.transform.rotation = minaPos.rotation; 
		// The mine spawns at minaPos, copies its rotation and is pushed along its right axis.
		mina.Push(minaPos.right);

		AC.sound.Play(transform.position, "MinaSet");
	}
	private IEnumerator LayMina()
	{
		animator.SetTrigger("Mina");
		yield return new WaitForSeconds(1);
		CreateMina();
	}
	#endregion
}
