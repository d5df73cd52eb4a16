/*
 * A player-drivable walker that keeps itself turned toward Elysium on every physics step, spends
 * energy on walking, rocket shots and a fury jump, and takes hits on a shield before its health.
 * Its life runs through activeAnim: Enable sets Waiting, Activate moves it to Activating, and
 * Activating is then polled until the animator plays the "Idle" clip, which lights the HUD. Every
 * energy-spending action checks the tank first. If the tank is too low, it calls Disable, which
 * puts the mech back in Waiting and spawns an astronaut that takes over control. A broken shield
 * stays broken, because shieldBroken is only ever set to true here.
 */
using System.Collections;
using System.Collections.Generic;
using GeneralNameSpace;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class Mech : ControlableMachine {
	public AnimState activeAnim { get; private set; } // активное состояние аниматора
	/// <summary>
	/// Reads the name of the first clip on animator layer 0, so it needs that layer to be playing
	/// at least one clip; Update and Activating compare it with "Waiting" and "Idle".
	/// </summary>
	public string activeAnimState { get { return animator.GetCurrentAnimatorClipInfo(0)[0].clip.name; } } // активное состояние аниматора
	public bool shieldBroken { get; private set; } // пробит щит

	private Transform appearance; // внешний вид меха, необходим для вращения при наведении на цель
	private ParticleSystem[] smoke; // массив с дымом
	private ParticleSystem weaponParticle; // партикл выстрела из оружия
	private Light2D ambientLight; // освещение опирающееся на силуэт

	private Transform leftArm; // левая рука меха, необходим для вращения при наведении на цель при вытаскивании оружия
	private Transform rightArm; // правая рука меха, необходим для вращения при наведении на цель при вытаскивании оружия
	private AutoRocketGun leftGun; // оружие левого манипулятора
	private AutoRocketGun rightGun;// оружие правого манипулятора

	private bool hidingWeapon; // коротинна в процессе убирания оружия, используется чтобы предотвратить запуск несколих корутин
	private bool isShield; // флаг включенного щита, выключается при движении и стрельбе

	public float shield; // уровень щита
	private float fullShield; // полный уровень щита

	private float shotTimer; // таймер стрельбы

	private const float MOVE_SPEED = 1600f; // скорость перемещения при движении, поделить на 100 чтобы получить км/ч
	/// <summary>
	/// Awake copies this into fullEnergy, so energy percentages are taken out of 700 rather than
	/// the base 1000.
	/// </summary>
	private const float TANK = 700f; // объем бака меха
	private const float SHOT_FREQUENCY = 1f; // частота стрельбы, количество в секунду
	private const float JUMP_COST = 10f; // цена прыжка
	private const float SHIELD_RECOVER_SPEED = 100f; // скорость восстановления щита

	// инициализация характеристик, ссылок на компоненты
	void Awake() {
		type = SpaceType.Mech;
		rb2 = GetComponent<Rigidbody2D>();
		appearance = transform.GetChild(0);
		sprites = new List<SpriteRenderer>(appearance.GetComponentsInChildren<SpriteRenderer>());
		animator = GetComponent<Animator>();
		collider = GetComponent<Collider2D>();
		smoke = GetComponentsInChildren<ParticleSystem>();
		// ссылки на компоненты необходимые при наведении оружия на цель
		leftArm = transform.GetChild(0).GetChild(0).GetChild(4);
		rightArm = transform.GetChild(0).GetChild(0).GetChild(5);
		leftGun = leftArm.GetComponentInChildren<AutoRocketGun>();
		rightGun = rightArm.GetComponentInChildren<AutoRocketGun>();
		ambientLight = GetComponent<Light2D>();
		// The silhouette light stays off until Activating sees the Idle clip, and Disable turns it
		// off again.
		ambientLight.enabled = false;
		leftGun.SetWeapon(this);
		rightGun.SetWeapon(this);
		statusUI = SC.System.uiController.mechStatus;
		fullEnergy = TANK;
		health = fullHealth = 5000f;
		// With 5000 health the shield is 1250; at SHIELD_RECOVER_SPEED of 100 per second it
		// refills from zero in 12.5 s.
		shield = fullShield = fullHealth * 0.25f;
	}
	private void FixedUpdate() {
		FixedRotateToElysium();
	}
	void Update() {
		shotTimer += Time.deltaTime;
        // The shield regenerates only while it is lowered and not broken, while this mech is the
        // controlled object, and outside the Waiting clip.
        if (!isShield && !shieldBroken && SC.System.controledObject == this && activeAnimState != "Waiting") {
			shield += SHIELD_RECOVER_SPEED * Time.deltaTime;
			shield = Mathf.Clamp(shield, 0f, fullShield);
			(statusUI as MechStatusUI).SetShield(shield / fullShield);
		}
	}
	private void FixedRotateToElysium() {
		// Rotating to the angle toward Elysium plus 90 degrees makes local down point at Elysium;
		// for example, with Elysium straight below, atan2 gives -90 and the rotation is 0, so the
		// mech stands upright.
		Vector2 toElysium = SC.System.elysiumT.transform.position - appearance.position;
		float angle = Mathf.Atan2(toElysium.y, toElysium.x) * Mathf.Rad2Deg;
		rb2.SetRotation(angle + 90f);
	}
	public override void GetDamage(SpaceDamage dmg, SpaceBody part) {
		if (!isDead) {
			if (isShield) {
				// A raised shield absorbs the whole hit only if it is strictly larger than the
				// damage; a shield of 300 hit for 300 breaks, and the hit never reaches health.
				if (shield > dmg.damage) {
					shield -= dmg.damage;
					(statusUI as MechStatusUI).SetShield(shield / fullShield);
					if (SC.System.controledObject == this) SC.System.mainCameraControl.SetCameraShake(0.05f);
				} else {
					shield = 0f;
					(statusUI as MechStatusUI).SetShield(shield / fullShield);
					shieldBroken = true;
					animator.SetBool("shield", false);
					(statusUI as MechStatusUI).SetShieldIcon(false);
					isShield = false;
					if (SC.System.controledObject == this) {
						SC.System.mainCameraControl.SetCameraShake(0.1f);
						SC.System.uiController.BrokenGlassEffect();
					}
				}
			} else {
				// Health is only touched while the shield is lowered.
				health -= dmg.damage;
				if (health <= 0f) {
					isDead = true;
					SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
					SC.System.spawner.CreatePartsExplosion(transform.position, 100, 0.4f);
					// Frees the save entry on death, in the same way Remove does.
					SystemStatus.status.machinesData[dataIndex].isActive = false;
					if (SC.System.controledObject == this) {
						(statusUI as MechStatusUI).AutoRocketTarget(Vector2.zero, false);
						SC.System.uiController.BrokenGlassEffect();
						SC.System.mainCameraControl.SetCameraShake(0.15f);
						// The controlled mech goes through Disable, so the pilot comes out as an
						// astronaut; an uncontrolled mech only loses its world-space UI.
						Disable();
					} else {
						SC.System.uiController.objectsUI[this].DisableObjectUI();
						SC.System.uiController.RemoveObjectUI(this);
					}
                    List<Light2D> lights = new List<Light2D>(GetComponentsInChildren<Light2D>());
                    lights.ForEach(item => {
                        item.enabled = false;
                    });
                    Destroy(this.gameObject);
				} else {
					if (SC.System.controledObject == this) {
						SC.System.uiController.BrokenGlassEffect();
						(statusUI as MechStatusUI).SetHealth(GetPercentHealth());
						SC.System.mainCameraControl.SetCameraShake(0.1f);
					}
                    else if (!SC.System.uiController.machineDialog.CheckMachine(this)) SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
					SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);
					// Hits from an alien with a non-anonymous weapon register a Destroy task
					// against the shooter.
					if (dmg.sender && SC.System.IsAlienType(dmg.sender.type) && !dmg.weapon.isAnonymous) SC.System.robotsAI.RegisterNewTask(dmg.sender, AITaskType.Destroy);
					// Below 20% health, every further hit registers a new repair request.
					if (GetPercentHealth() < 0.2f) Repair();
				}
			}
		}
	}
	/// <summary>
	/// Same clamp as the base class, plus a refresh of either the HUD or the world-space UI.
	/// </summary>
	public override void AddEnergy(float value) {
		energy += value;
		energy = Mathf.Clamp(energy, 0f, fullEnergy);
		if (SC.System.controledObject == this) (statusUI as MechStatusUI).SetEnergy(GetPercentEnergy());
        else SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
	}
	/// <summary>
	/// Maps the type of an aim target to a localized danger label; any type not listed falls
	/// through to NO_DANGER.
	/// </summary>
	public string GetDangerInfo(SpaceObject obj) {
		switch (obj.type) {
			case SpaceType.AlienPistol:
			case SpaceType.AlienCarabine:
			case SpaceType.AlienShotgun:
			case SpaceType.Drone:
			case SpaceType.Plate:
			case SpaceType.BattleTrainGun: return GC.main.localization.GetText("LOW_DANGER");
			case SpaceType.Weaver:
			case SpaceType.Ufo:
			case SpaceType.Portal:
			case SpaceType.Destroyer:
			case SpaceType.BattleTrain:
			case SpaceType.Well: return GC.main.localization.GetText("HIGH_DANGER");
			case SpaceType.JunkBox:
			case SpaceType.HealthBox:
			case SpaceType.EnergyBox:
			case SpaceType.Rock:
			case SpaceType.Garbage:
			case SpaceType.TinyMonster:
			case SpaceType.EnergyRock: return GC.main.localization.GetText("NO_DANGER");
			default: return GC.main.localization.GetText("NO_DANGER");
		}
	}
	public override void Enable() {
		SC.System.RunMech(this);
		activeAnim = AnimState.Waiting;
	}
	/// <summary>
	/// Returns to Waiting, lowers the weapons and hands control to a newly spawned astronaut at the
	/// mech's position; isReady is set back to true 2 s later.
	/// </summary>
	public void Disable() {
		activeAnim = AnimState.Waiting;
		WeaponHide();
		animator.SetBool("moveRight", false);
		animator.SetBool("moveLeft", false);
		animator.SetTrigger("disactivate");
		SC.System.RunAstronaut(SC.System.spawner.CreateAstronaut(transform.position));
		(statusUI as MechStatusUI).SetStatusIcon(false);
		(statusUI as MechStatusUI).TurnStatusUI(false);
		(statusUI as MechStatusUI).AutoRocketTarget(Vector2.zero, false);
		AC.sound.Play(transform.position, "MachineDeActivation");
		ambientLight.enabled = false;
		this.CustomInvoke(() => isReady = true, 2f);
	}
	/// <summary>
	/// Only starts the animation; MechInput then calls Activating on each physics step until the
	/// Idle clip is reached.
	/// </summary>
	public void Activate() {
		animator.SetTrigger("activate");
		activeAnim = AnimState.Activating;
		SC.System.uiController.objectsUI[this].DisableObjectUI();
		this.CustomInvoke(() => AC.sound.Play(transform.position, "MechActivation"), 0.5f);
	}
	public void Activating() {
		if (activeAnimState == "Idle") {
			activeAnim = AnimState.Idle;
			(statusUI as MechStatusUI).TurnStatusUI(true);
			(statusUI as MechStatusUI).SetStatusIcon(true);
			(statusUI as MechStatusUI).SetEnergy(GetPercentEnergy());
			(statusUI as MechStatusUI).SetFuelIcon(GetPercentEnergy() <= 0.1f);
			(statusUI as MechStatusUI).SetRocketsAmount(energy, 2f);
			(statusUI as MechStatusUI).SetInfoOff();
			ambientLight.enabled = true;
		}
	}
	public void Smoke() {
	}
	public void Move(Vector2 move, float percent = 1f) {
		// Moving costs MOVE_COST per second of frame time; at 1 energy or less the mech shuts down
		// instead.
		if (energy > 1f) {
			energy -= Machine.MOVE_COST * Time.deltaTime;
			(statusUI as MechStatusUI).SetEnergy(GetPercentEnergy());
			(statusUI as MechStatusUI).SetFuelIcon(GetPercentEnergy() <= 0.1f);
			(statusUI as MechStatusUI).SetRocketsAmount(energy, 2f);
			// Energy is spent even when the mech is off the ground, but force and the animation
			// state are applied only while touching the ground layer.
			if (collider.IsTouchingLayers(SC.System.groundLayer)) {
				if (move.x > 0f) animator.SetBool("moveRight", true);
				else animator.SetBool("moveLeft", true);
				// The force runs along the body's right axis; with move.x 1, percent 1 and a 0.02
				// s fixed step, it is 1600 * 0.02 = 32 per call.
				rb2.AddForce(move.x * appearance.right * MOVE_SPEED * percent * Time.fixedDeltaTime);
				activeAnim = AnimState.Moving;
				animator.ResetTrigger("shot");
				// Walking lowers the shield, so shield and movement never overlap.
				animator.SetBool("shield", false);
				(statusUI as MechStatusUI).SetShieldIcon(false);
				isShield = false;
			}
		} else {
			Disable();
			// EmergencyTanking applies its own checks on top of this one (tank not full and
			// station energy above 50 plus a per-frame margin).
			if (SystemStatus.status.energy > 10f) EmergencyTanking();
		}
	}
	public void MoveTo(Vector2 vector, float percent = 1f) {
		Vector2 dir = vector - (Vector2)transform.position;
		// Only the x component of the normalized direction ends up being used by Move.
		Move(dir.normalized, percent);
	}
	public void Idle() {
		animator.SetBool("moveRight", false);
		animator.SetBool("moveLeft", false);
		animator.SetBool("shield", false);
		(statusUI as MechStatusUI).SetShieldIcon(false);
		isShield = false;
		animator.ResetTrigger("fury");
		activeAnim = AnimState.Idle;
	}
	/// <summary>
	/// The sign of the dot product of the facing with the target offset picks the arm: negative
	/// aims the left arm, otherwise the right. The arm angle is made relative to the body rotation
	/// before it is passed to the animator. The return value is the signed gap between the wanted
	/// angle and the arm's current angle.
	/// </summary>
	public float AimingAnimated(Vector2 target) {
		float cos = Vector3.Dot(appearance.right, target - (Vector2)transform.position);
		animator.SetLayerWeight(0, 1f);
		animator.SetLayerWeight(1, 1f);
		if (cos < 0f) {
			// The left arm uses arm minus target, the opposite of the right arm, so its angle is
			// measured on the mirrored side.
			Vector2 dif = (Vector2)leftArm.position - target;
			float currentLeftAngle = leftArm.rotation.eulerAngles.z % 360f;
			float leftAngle = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
			leftAngle = -Mathf.DeltaAngle(leftAngle, transform.eulerAngles.z);
			animator.SetBool("aimingRight", false);
			animator.SetBool("aimingLeft", true);
			animator.SetFloat("aimingAngleLeft", leftAngle);
			return Mathf.DeltaAngle(leftAngle, currentLeftAngle);
		} else {
			Vector2 dif = target - (Vector2)rightArm.position;
			float currentRightAngle = rightArm.rotation.eulerAngles.z % 360f;
			float rightAngle = Mathf.Atan2(dif.y, dif.x) * Mathf.Rad2Deg;
			rightAngle = -Mathf.DeltaAngle(rightAngle, transform.eulerAngles.z);
			animator.SetBool("aimingLeft", false);
			animator.SetBool("aimingRight", true);
			animator.SetFloat("aimingAngleRight", rightAngle);
			return Mathf.DeltaAngle(rightAngle, currentRightAngle);
		}
	}
	/// <summary>
	/// Returns true when the cursor is on the mech's right side; Shot reads this as mode, firing
	/// the right gun on true and the left gun on false.
	/// </summary>
	public bool WeaponChanger(Vector2 target) {
		if (Vector3.Dot(appearance.right, target - (Vector2)transform.position) < 0f) {
			return false;
		}
		return true;
	}
	public void WeaponHide() {
		animator.SetBool("aimingRight", false);
		animator.SetBool("aimingLeft", false);
		// Starts the fade only if one is not already running and the weapon layer is still
		// visible, so repeated calls do not stack coroutines.
		if (!hidingWeapon && animator.GetLayerWeight(1) != 0f) StartCoroutine(HideWeaponRoutine());
		IEnumerator HideWeaponRoutine() {
			hidingWeapon = true;
			float timer = 0f;
			float duration = 0.5f;
			while (timer < duration) {
				timer += Time.deltaTime;
				// A linear cross-fade over 0.5 s; at 0.25 s both layers are weighted 0.5.
				animator.SetLayerWeight(0, timer / duration);
				animator.SetLayerWeight(1, 1f - (timer / duration));
				yield return null;
			}
			animator.SetLayerWeight(0, 1f);
			animator.SetLayerWeight(1, 0f);
			hidingWeapon = false;
		}
	}
	public void Shot(Transform target, bool mode) {
		// The 2 energy is taken on every call, before the rate check, even when shotTimer keeps
		// the shot from firing.
		if (energy > SHOT_COST) energy -= SHOT_COST;
		else {
			Disable();
			if (SystemStatus.status.energy > 10f) EmergencyTanking();
			return;
		}
		(statusUI as MechStatusUI).SetEnergy(GetPercentEnergy());
		(statusUI as MechStatusUI).SetFuelIcon(GetPercentEnergy() <= 0.1f);
		(statusUI as MechStatusUI).SetRocketsAmount(energy, 2f);
		// At most one rocket per SHOT_FREQUENCY second; shotTimer grows in Update and is reset
		// only when a shot fires.
		if (shotTimer > SHOT_FREQUENCY) {
			if (!mode) {
				animator.SetTrigger("shotLeft");
				leftGun.Shot(target);
				leftGun.GetComponentInChildren<ParticleSystem>().Play();
				SC.System.mainCameraControl.SetShakeVector(leftGun.transform.right);

			} else {
                animator.SetTrigger("shotRight");
				rightGun.Shot(target);
				rightGun.GetComponentInChildren<ParticleSystem>().Play();
				// The shake vector is negated for the right gun so the kick points the opposite
				// way to the left gun's.
				SC.System.mainCameraControl.SetShakeVector(-rightGun.transform.right);
            }

			AC.sound.Play(transform.position, "BigRocketShot");
			shotTimer = 0f;
			animator.SetTrigger("shot");
		}
	}
	/// <summary>
	/// Charges JUMP_COST and starts the animation; the push itself is done in FuryEffect.
	/// </summary>
	public void Fury() {
		if (energy > JUMP_COST) energy -= JUMP_COST;
		else {
			Disable();
			if (SystemStatus.status.energy > 10f) EmergencyTanking();
			return;
		}
		(statusUI as MechStatusUI).SetEnergy(GetPercentEnergy());
		(statusUI as MechStatusUI).SetFuelIcon(GetPercentEnergy() <= 0.1f);
		(statusUI as MechStatusUI).SetRocketsAmount(energy, 2f);
		animator.SetTrigger("fury");
	}
	public void FuryEffect() {
		// Pushes every Box and Rock within 10 units on the SpaceElement layer; the integer
		// Random.Range excludes its upper bound, giving force 7000 to 9999 and a sideways value of
		// -100 to 99.
		List<Collider2D> cols = new List<Collider2D>(Physics2D.OverlapCircleAll(transform.position, 10f, 1 << LayerMask.NameToLayer("SpaceElement")));
		for (int i = 0; i < cols.Count; i++) {
			cols[i].gameObject.GetComponent<Box>()?.Jump(Random.Range(7000, 10000), Random.Range(-100, 100));
			cols[i].gameObject.GetComponent<Rock>()?.Jump(Random.Range(7000, 10000), Random.Range(-100, 100));
		}
		if (SC.System.controledObject == this) SC.System.mainCameraControl.SetCameraShake(0.3f);
		AC.sound.Play(transform.position, "MechJump");
	}
	/// <summary>
	/// A broken shield cannot be raised; raising it stops the walking animation.
	/// </summary>
	public void Shield() {
		if (!shieldBroken) {
			animator.SetBool("moveRight", false);
			animator.SetBool("moveLeft", false);
			animator.SetBool("shield", true);
			(statusUI as MechStatusUI).SetShieldIcon(true);
			isShield = true;
		}
	}
	public void WalkSound() {
		AC.sound.Play(transform.position, "MechWalk");
	}
	public SpaceObject[] GetAliens() {
		List<SpaceObject> aliens = new List<SpaceObject>();
		aliens.AddRange(SC.System.GetAliens(true));
		aliens.AddRange(SC.System.spaceT.GetComponentsInChildren<JunkBox>());
		aliens.AddRange(SC.System.spaceT.GetComponentsInChildren<Rock>());
		aliens.AddRange(SC.System.spaceT.GetComponentsInChildren<TinyMonster>());
		// The reverse loop lets RemoveAt run without skipping entries; distance is measured from
		// the controlled object, not from this mech.
		for (int i = aliens.Count - 1; i >= 0; i--) if (aliens[i].isDead || Vector2.Distance(aliens[i].transform.position, SC.System.controledObject.transform.position) > SC.System.AspectDistance()) aliens.RemoveAt(i);
		return aliens.ToArray();
	}
}
