/*
 * A turret on the train that fires its laser at robots that recently damaged it or the train.
 * Targeting is driven by events: GetDamage or TrainGetDamage sets target and zeroes damageCounter.
 * FixedUpdate then keeps the gun active for timeToWait seconds and aims it through the animator on
 * every step. It fires only when more than one second has passed since the hit, the shot interval
 * has elapsed, and a raycast along the barrel hits a robot. The gun has its own health and XP,
 * separate from the train's.
 */
using UnityEngine;
using GeneralNameSpace;
using Random = UnityEngine.Random;
using Assets;

public class BattleTrainGun : Enemy {
    LaserGun weapon;
    ParticleSystem weaponParticle;
    public Transform target;
    private float shotCounter;
    public float SHOT_FREQUENCY = 1f;
    private float timeToWait;
    /// <summary>
    /// Seconds since the last robot hit. Starting at 10 puts the counter outside the active window
    /// whenever timeToWait is drawn below 10.
    /// </summary>
    private float damageCounter = 10;

    void Awake() {
        type = SpaceType.BattleTrainGun;
        animator = GetComponent<Animator>();
        // Full weight on animator layer 1, which the Aim parameter drives.
        animator.SetLayerWeight(1, 1);
        weapon = GetComponentInChildren<LaserGun>();
        weaponParticle = weapon.GetComponentInChildren<ParticleSystem>();
        // Each gun gets its own interval between shots, from 0.7 to 1.1 s, and its own active
        // window, from 7 to 13 s.
        SHOT_FREQUENCY = Random.Range(0.7f, 1.1f);
        timeToWait = Random.Range(7f, 13f);

        health = fullHealth = 300;
        xp = 10;
    }

    void Start() {
        // The train this gun is mounted on owns its weapon.
        weapon.SetWeapon(GetComponentInParent<BattleTrain>());
    }

    private void FixedUpdate() {
        damageCounter += Time.fixedDeltaTime;
        shotCounter += Time.fixedDeltaTime;

        if(damageCounter < timeToWait) {
            if(target != null) {
                animator.SetBool("Active", true);
                Aiming(target.position);
                // Requiring more than one second since the hit gives a short pause before the
                // first shot.
                if(damageCounter > 1f && shotCounter > SHOT_FREQUENCY && AimingLaser()) {
                    Shot();
                    shotCounter = 0;
                }
            } else {
                animator.SetBool("Active", false);
            }
        } else {
            animator.SetBool("Active", false);
        }
    }

    public override void GetDamage(SpaceDamage dmg, SpaceBody part) {
        if(!isDead) {
            health -= dmg.damage;
            if(health <= 0) {
                isDead = true;
                SC.System.spawner.CreateExplosion(ExplosionType.Normal, transform.position);
                SC.System.spawner.CreatePartsExplosion(transform.position, 10, 0.1f);
                SystemStatus.AddXP(xp);
                ResourceInfo.Add(part.transform.position, xp, ResourceInfoMode.XP);
                Destroy(gameObject);
            } else {
                DamageInfo.Add(part.transform.position, dmg.damage.ToString());
                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                SC.System.spawner.CreatePartsExplosion(transform.position, Random.Range(2, 5), 0.1f);
                SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);
                if(dmg.sender != null) {
                    // Only robot senders change the target. Damage from anything else leaves the
                    // current target in place.
                    if(SC.System.IsRobotType(dmg.sender.type)) {
                        damageCounter = 0;
                        this.target = dmg.sender.transform;
                    }
                }
            }
        }
    }

    public void TrainGetDamage(SpaceObject dmgObj) {
        if (SC.System.IsRobotType(dmgObj.type)) {
            damageCounter = 0;
            target = dmgObj.transform;
        }
    }
    private void Aiming(Vector2 target) {
        Vector2 dir = target - (Vector2)weapon.transform.position;
        float deg = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        // Gives the barrel angle relative to the gun's own Z rotation, wrapped to [-180, 180]. The
        // next two lines map it into [0, 360). For example, a target at 45 degrees with the gun at
        // 10 gives 35, which becomes 35 - 360 = -325 and then 35 again; a relative -90 stays
        // negative and becomes 270.
        deg = -Mathf.DeltaAngle(deg, transform.rotation.eulerAngles.z);
        deg -= Mathf.CeilToInt(deg/360) * 360;
        deg += deg < 0 ? 360 : 0;
        animator.SetFloat("Aim", deg);
    }

    bool AimingLaser() {
        // Casts 30 units along the weapon's right axis, against the laser layer mask only.
        RaycastHit2D raycast = Physics2D.Raycast(weapon.transform.position, weapon.transform.right, 30, SC.System.laserLayer);
       
        if (raycast.collider != null) {
            // The hit collider is mapped back to its owning SpaceObject through SpaceBody. A
            // collider without a SpaceBody yields null, so no shot is fired.
            SpaceObject hitObject = raycast.transform.GetComponent<SpaceBody>()?.orginal;
            if (hitObject != null && SC.System.IsRobotType(hitObject.type)) {
                return true;
            }
        }

        return false;
    }

    void Shot() {
        weapon.Shot();
        weaponParticle.Play();;
        AC.sound.Play(transform.position, "PistolShot", 1);
    }
}
