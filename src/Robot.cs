/*
 * Runs one robot that always faces a central body (SC.System.elysiumT) and is steered by a RobotAI
 * on its second child. Awake gathers the renderers, animators, light, gun and wheels, but keeps
 * the animators off until Start has initialised the AI and the gun. Every physics step turns the
 * body toward the central body. Save, damage and detonation share one slot in
 * SystemStatus.status.robotsData chosen by dataIndex, and freeing a slot writes robotIndex -1,
 * which the static slot searches look for. The public methods below move, aim, shoot and set
 * animator bools for the AI states to call.
 */
using System.Collections.Generic;
using UnityEngine;
using Assets;

public class Robot : SpaceObject
{
    [SerializeField] public RobotSettings settings;
    public int dataIndex { get; private set; }
    /// <summary>
    /// Reads the clip playing on layer 0 of the first animator found in Awake; both lists are
    /// indexed at 0, so there must be at least one animator with a clip playing.
    /// </summary>
    public string activeAnimState => animators[0].GetCurrentAnimatorClipInfo(0)[0].clip.name;

    //Хранит части робота
    private Transform appearance;
    /// <summary>
    /// Transform of the first Light2D under the robot; TurnLight toggles its GameObject and
    /// AngleLight sets its world rotation.
    /// </summary>
    private Transform lightAntenna;
    /// <summary>
    /// Every Animator under the robot, inactive ones included; most calls set the same parameter on
    /// each of them so they stay in step, but AimAngle goes only to the first.
    /// </summary>
    private List<Animator> animators;

    public RobotAI robotAI { get; private set; }

    private LaserGun weapon;
    private ParticleSystem weaponParticle;

    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.Robot;
        rb2 = GetComponent<Rigidbody2D>();

        // Child 0 must be the appearance root, and child 1 must carry the RobotAI; sprites include
        // inactive renderers.
        appearance = transform.GetChild(0); //Схватываем все компоненты из внешнего оформления
        sprites = new List<SpriteRenderer>(appearance.GetComponentsInChildren<SpriteRenderer>(true));

        animators = new List<Animator>(GetComponentsInChildren<Animator>(true));
        animators.ForEach(item => item.SetLayerWeight(1, 1f)); //Записываем что отдельный аниматор является приоритетным
        // The animators stay off until Start, after the AI and gun are set and the first rotation
        // is applied.
        animators.ForEach(item => item.enabled = false);

        collider = GetComponent<Collider2D>();
        lightAntenna = GetComponentInChildren<UnityEngine.Experimental.Rendering.Universal.Light2D>(true).transform;
        robotAI = transform.GetChild(1).GetComponent<RobotAI>();

        weapon = GetComponentInChildren<LaserGun>(true);
        // The gun's damage is overwritten from this robot's settings, so settings must be filled
        // in the inspector before Awake runs.
        weapon.settings.damage = settings.SHOT_DAMAGE;
        weaponParticle = weapon.GetComponentInChildren<ParticleSystem>(true);

        // Each wheel gets this robot's Rigidbody2D, so rb2 has to be fetched first.
        new List<AutoWheel>(GetComponentsInChildren<AutoWheel>(true)).ForEach(item => item.Init(rb2));

        // The handler is subscribed here and removed in OnDestroy.
        SystemStatus.onSaved += OnSaved;

        // Health starts full; HEALTH is limited to 200–450 only in the inspector.
        health = settings.HEALTH;
        fullHealth = settings.HEALTH;

        // Rotating here and again in Start makes the robot face the central body before its first
        // rendered frame.
        FixedRotateToElysium();
    }

    private void Start()
    {
        // Init sizes the AI's vision trigger and schedules its first task request; this must
        // happen before the animators are switched on.
        robotAI.Init(this);
        weapon.SetWeapon(this);

        FixedRotateToElysium();

        animators.ForEach(item => item.enabled = true);
        appearance.gameObject.SetActive(true);
    }

    private void FixedUpdate() => FixedRotateToElysium();

    /// <summary>
    /// The +90 offset points the robot's local up directly away from the central body. Example:
    /// robot at (0,-10), centre at (0,0): difference (0,10), Atan2 gives 90°, rotation 180°, so up
    /// is (0,-1), away from the centre.
    /// </summary>
    private void FixedRotateToElysium()
    {
        // Measured from the appearance child rather than the root transform.
        Vector2 difference = SC.System.elysiumT.transform.position - appearance.position;
        float yAngle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        rb2.SetRotation(yAngle + 90f);
    }


    /// <summary>
    /// A dead robot ignores further hits, and about half of the hits play a random robot sound.
    /// </summary>
    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (isDead)
            return;

        health -= dmg.damage;

        if (Random.value > 0.5f)
            RandomSound();

        if (health <= 0f)
        {
            isDead = true;
            SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Normal, transform.position);
            SC.System.spawner.CreatePartsExplosion(transform.position, 50, 0.15f);
            // With 50% chance a HealthBox drops within a radius of 1 around the robot.
            if (Random.value > 0.5)
                SC.System.spawner.Create(GeneralNameSpace.SpaceType.HealthBox, Random.insideUnitCircle * 1f + (Vector2)transform.position);
            // Frees this save slot so GetEmptyRobotDataIndex can hand it out again.
            SystemStatus.status.robotsData[dataIndex].robotIndex = -1;
            SC.System.uiController.objectsUI[this].DisableObjectUI();
            SC.System.uiController.RemoveObjectUI(this);
            Notifications.Add(GC.main.localization.GetText("ROBOT_DESTROY") + " - " + gameObject.name, true);

            // The AI is removed before the object, so its task is released from the controller.
            robotAI?.RemoveAI();
            Destroy(gameObject);
        }
        else
        {
            // A hit that is survived throws 3 to 5 parts (the int upper bound is exclusive) and
            // sparks at the hit point.
            SC.System.spawner.CreatePartsExplosion(transform.position, Random.Range(3, 6), 0.1f);
            SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Sparks, dmg.damagePoint);

            // Only hits from a non-anonymous weapon with a known sender reach the AI state, so the
            // state can react to its attacker; a rock or a toxic plant hits with no weapon.
            SC.System.uiController.objectsUI[this]?.UpdateObjectUI();

            if (dmg.sender != null && dmg.weapon != null && !dmg.weapon.isAnonymous)
                robotAI?.activeState?.GetDamage(dmg);
        }
    }

    /// <summary>
    /// On each save event, writes the robot's current position into its slot. A
    /// NullReferenceException here is discarded, so it cannot escape into the event's invocation
    /// and stop handlers that come later.
    /// </summary>
    private void OnSaved()
    {
        try
        {
            if (!isDead)
            {
                SystemStatus.status.robotsData[dataIndex].posX = transform.position.x;
                SystemStatus.status.robotsData[dataIndex].posY = transform.position.y;
            }
        }
        catch (System.NullReferenceException)
        {
            //ignore
        }
    }

    /// <summary>
    /// Unsubscribing stops the static event from calling into a destroyed robot.
    /// </summary>
    private void OnDestroy() => SystemStatus.onSaved -= OnSaved;

    /// <summary>
    /// Must be set before the first save or death, since both index robotsData with it; the default
    /// is 0.
    /// </summary>
    public void SetDataIndex(int value) => dataIndex = value;
    /// <summary>
    /// Returns the first slot whose robotIndex is -1, or -1 if none is free. Example: robotIndex
    /// values {3, -1, -1} give 1.
    /// </summary>
    public static int GetEmptyRobotDataIndex()
    {
        for (int i = 0; i < SystemStatus.status.robotsData.Length; i++)
        {
            if (SystemStatus.status.robotsData[i].robotIndex == -1)
                return i;
        }
        return -1;
    }
    /// <summary>
    /// Same scan as GetEmptyRobotDataIndex; true exactly when that method would return 0 or more.
    /// </summary>
    public static bool IsEmptyRobotData()
    {
        for (int i = 0; i < SystemStatus.status.robotsData.Length; i++)
        {
            if (SystemStatus.status.robotsData[i].robotIndex == -1)
                return true;
        }
        return false;
    }


    #region USING METHODS
    /// <summary>
    /// Only the sign of move.x counts, and Unity's Mathf.Sign(0) is 1, so zero pushes along +right.
    /// Force equals MOVE_SPEED × percent × fixedDeltaTime; for example 1500 × 0.5 × 0.02 = 15. When
    /// fear is set, MoveAway plays instead of Move, and Repair and Regeneration are cleared.
    /// </summary>
    public void Move(Vector2 move, float percent = 1f, bool fear = false)
    {
        rb2.AddForce(Mathf.Sign(move.x) * appearance.right * settings.MOVE_SPEED * percent * Time.fixedDeltaTime);
        animators.ForEach(item => item.SetBool("Repair", false));
        animators.ForEach(item => item.SetBool("Regeneration", false));
        animators.ForEach(item => item.SetBool("Move", !fear));
        animators.ForEach(item => item.SetBool("MoveAway", fear));
    }

    /// <summary>
    /// Compares the robot's angle around the central body with angle. Example: robot at 30°, target
    /// 50°: delta is 20, so Move gets -1 and pushes along -appearance.right.
    /// </summary>
    public void MoveToAngle(float angle, float percent = 1f, bool fear = false)
    {
        float difference = DeltaAngle(angle, abs: false);
        Move(new Vector2(Mathf.Sign(-difference), 0f), percent, fear);
    }

    /// <summary>
    /// Same as the float overload, with the target angle taken from the target's position around
    /// SC.System.elysium.
    /// </summary>
    public void MoveToAngle(SpaceObject target, float percent = 1f, bool fear = false)
    {
        Vector2 difference = target.transform.position - SC.System.elysium.transform.position;
        float yAngle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        float delta = DeltaAngle(yAngle, abs: false);
        Move(new Vector2(Mathf.Sign(-delta), 0f), percent, fear);
    }

    /// <summary>
    /// Both angles are computed from positions, and Mathf.DeltaAngle takes them in reverse order,
    /// so Sign(delta) without negation picks the same direction as the other overloads.
    /// </summary>
    public void MoveToAngle(Vector2 target, float percent = 1f, bool fear = false)
    {
        Vector2 difference = target - (Vector2)SC.System.elysium.transform.position;
        float yAngle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;

        Vector2 difference2 = transform.position - SC.System.elysium.transform.position;
        float yAngle2 = Mathf.Atan2(difference2.y, difference2.x) * Mathf.Rad2Deg;

        float delta = Mathf.DeltaAngle(yAngle, yAngle2);
        Move(new Vector2(Mathf.Sign(delta), 0f), percent, fear);
    }

    /// <summary>
    /// Because FixedRotateToElysium adds 90°, z + 90 is the robot's angle around the central body;
    /// the result lies in [-180, 180]. Example: z = 300 gives 30; angle 350 gives -40, or 40 with
    /// abs.
    /// </summary>
    public float DeltaAngle(float angle, bool abs = false)
    {
        float delta = Mathf.DeltaAngle((transform.rotation.eulerAngles.z + 90f) % 360f, angle);
        return abs ? Mathf.Abs(delta) : delta;
    }

    /// <summary>
    /// Same comparison, with the target angle taken from the target's position around the central
    /// body; Mathf.DeltaAngle handles wrap-around without the % 360.
    /// </summary>
    public float DeltaAngle(SpaceObject target, bool abs = false)
    {
        Vector2 difference = target.transform.position - SC.System.elysium.transform.position;
        float yAngle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        float delta = Mathf.DeltaAngle(transform.rotation.eulerAngles.z + 90f, yAngle);
        return abs ? Mathf.Abs(delta) : delta;
    }

    public float DeltaAngle(Vector3 target, bool abs = false)
    {
        Vector2 difference = target - SC.System.elysium.transform.position;
        float yAngle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        float delta = Mathf.DeltaAngle(transform.rotation.eulerAngles.z + 90f, yAngle);
        return abs ? Mathf.Abs(delta) : delta;
    }

    /// <summary>
    /// The distance overloads drop z by casting to Vector2.
    /// </summary>
    public float DeltaDistance(Transform target) => ((Vector2)(target.position - transform.position)).magnitude;

    public float DeltaDistance(Vector3 target) => ((Vector2)(target - transform.position)).magnitude;

    public float DeltaDistance(SpaceObject target) => ((Vector2)(target.transform.position - transform.position)).magnitude;

    /// <summary>
    /// Clears every movement and action bool except Aim, which HideWeapon clears.
    /// </summary>
    public void Idle()
    {
        animators.ForEach(item => item.SetBool("Move", false));
        animators.ForEach(item => item.SetBool("MoveAway", false));
        animators.ForEach(item => item.SetBool("Repair", false));
        animators.ForEach(item => item.SetBool("LeftPush", false));
        animators.ForEach(item => item.SetBool("RightPush", false));
        animators.ForEach(item => item.SetBool("Regeneration", false));
    }

    /// <summary>
    /// Exactly one of the two push bools ends up true.
    /// </summary>
    public void Push(bool isRight)
    {
        animators.ForEach(item => item.SetBool("LeftPush", !isRight));
        animators.ForEach(item => item.SetBool("RightPush", isRight));
    }

    public void UnPush()
    {
        animators.ForEach(item => item.SetBool("LeftPush", false));
        animators.ForEach(item => item.SetBool("RightPush", false));
    }

    /// <summary>
    /// The light stays on after the Explore trigger until TurnLight(false) is called.
    /// </summary>
    public void ExploreLight()
    {
        TurnLight(true);
        animators.ForEach(item => item.SetTrigger("Explore"));
    }

    public void TurnLight(bool on) => lightAntenna.gameObject.SetActive(on);

    /// <summary>
    /// Sets a world rotation, so the light's angle does not follow the robot's own rotation.
    /// </summary>
    public void AngleLight(float angle) => lightAntenna.transform.rotation = Quaternion.Euler(0, 0, angle);

    /// <summary>
    /// Converts the target direction to an angle relative to the robot's rotation in [0, 360), then
    /// adds up to 1/ACCURACY degrees of jitter either way. Example: z = 0, target straight above
    /// the gun: 90 → -(-90) = 90 → 90 - 1·360 = -270 → +360 = 90; ACCURACY 2 adds at most ±0.5.
    /// </summary>
    public void Aim(Vector2 target)
    {
        animators.ForEach(item => item.SetBool("Aim", true));

        Vector2 difference = target - (Vector2)weapon.transform.position;
        float yAngle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        yAngle = -Mathf.DeltaAngle(yAngle, (transform.eulerAngles.z));
        yAngle -= Mathf.CeilToInt(yAngle / 360f) * 360f;
        yAngle += (yAngle < 0) ? 360f : 0f;
        animators[0].SetFloat("AimAngle", yAngle + (Random.value > 0.5f ? 1f : -1f) * Random.Range(0f, 1f / settings.ACCURACY));
    }

    /// <summary>
    /// True only when the first collider on laserLayer within 20 units along the gun's right
    /// carries exactly this target.
    /// </summary>
    public bool AimTarget(SpaceObject target)
    {
        bool hited = false;

        RaycastHit2D hit = Physics2D.Raycast(weapon.transform.position, weapon.transform.right, 20f, SC.System.laserLayer);

        if (hit.collider != null)
        {
            SpaceObject o = hit.transform.GetComponent<SpaceObject>();

            if (o != null && o == target)
                hited = true;
        }

        return hited;
    }

    /// <summary>
    /// True when the first hit is one of the listed types; any other type, Robot included, gives
    /// false.
    /// </summary>
    public bool AimTargetAll()
    {
        bool hited = false;

        RaycastHit2D hit = Physics2D.Raycast(weapon.transform.position, weapon.transform.right, 20f, SC.System.laserLayer);

        if (hit.collider != null)
        {
            SpaceObject o = hit.transform.GetComponent<SpaceObject>();

            if (o != null)
            {
                switch (o.type)
                {
                    case GeneralNameSpace.SpaceType.AlienPistol:
                    case GeneralNameSpace.SpaceType.AlienCarabine:
                    case GeneralNameSpace.SpaceType.AlienShotgun:
                    case GeneralNameSpace.SpaceType.Weaver:
                    case GeneralNameSpace.SpaceType.Ufo:
                    case GeneralNameSpace.SpaceType.Drone:
                    case GeneralNameSpace.SpaceType.Portal:
                    case GeneralNameSpace.SpaceType.Destroyer:
                    case GeneralNameSpace.SpaceType.Plate:
                    case GeneralNameSpace.SpaceType.JunkBox:
                    case GeneralNameSpace.SpaceType.Rock:
                    case GeneralNameSpace.SpaceType.Plant:
                    case GeneralNameSpace.SpaceType.Garbage:
                    case GeneralNameSpace.SpaceType.TinyMonster:
                    case GeneralNameSpace.SpaceType.BattleTrain:
                    case GeneralNameSpace.SpaceType.MicroMisteryObject:
                    case GeneralNameSpace.SpaceType.MediumMisteryObject:
                        hited = true;
                        break;
                }
            }
        }

        return hited;
    }

    /// <summary>
    /// Unlike the two checks above, this goes through the hit's SpaceBody and returns its orginal;
    /// it returns null if nothing is hit or there is no SpaceBody.
    /// </summary>
    public SpaceObject GetLaserAim()
    {
        RaycastHit2D hit = Physics2D.Raycast(weapon.transform.position, weapon.transform.right, 20f, SC.System.laserLayer);

        if (hit.collider != null)
        {
            SpaceObject t = hit.transform.GetComponent<SpaceBody>()?.orginal;

            if (t != null)
                return t;
            else
                return null;
        }
        else
            return null;
    }

    public void HideWeapon() => animators.ForEach(item => item.SetBool("Aim", false));

    public void Shot()
    {
        weapon.Shot();
        weaponParticle.Play();
        AC.sound.Play(transform.position, "PistolShot", 1f);
    }

    /// <summary>
    /// Leaves Aim untouched, so a robot can aim while repairing.
    /// </summary>
    public void Repair()
    {
        animators.ForEach(item => item.SetBool("LeftPush", false));
        animators.ForEach(item => item.SetBool("RightPush", false));
        animators.ForEach(item => item.SetBool("MoveAway", false));
        animators.ForEach(item => item.SetBool("Move", false));
        animators.ForEach(item => item.SetBool("Regeneration", false));
        animators.ForEach(item => item.SetBool("Repair", true));
    }

    /// <summary>
    /// Random.Range with ints excludes 12, so the clip names run from RobotSound0 to RobotSound11.
    /// </summary>
    public void RandomSound()
    {
        int random = Random.Range(0, 12);
        AC.sound.Play(transform.position, $"RobotSound{random}", 1f);
    }

    public void Regeneration()
    {
        animators.ForEach(item => item.SetBool("LeftPush", false));
        animators.ForEach(item => item.SetBool("RightPush", false));
        animators.ForEach(item => item.SetBool("MoveAway", false));
        animators.ForEach(item => item.SetBool("Move", false));
        animators.ForEach(item => item.SetBool("Regeneration", true));
    }

    /// <summary>
    /// Destroys the robot without the loot roll and without a notification, unlike death in
    /// GetDamage; like it, it frees the save slot and removes the UI entry.
    /// </summary>
    public void Detonate()
    {
        // Setting isDead first makes any later GetDamage return at once and stops OnSaved from
        // writing the freed slot.
        isDead = true;
        SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Normal, transform.position);
        SC.System.spawner.CreatePartsExplosion(transform.position, 50, 0.15f);
        SystemStatus.status.robotsData[dataIndex].robotIndex = -1;
        SC.System.uiController.objectsUI[this].DisableObjectUI();
        SC.System.uiController.RemoveObjectUI(this);

        robotAI?.RemoveAI();
        Destroy(gameObject);
    }

    /// <summary>
    /// After the base heal, the animators move to Regeneration with movement and push cleared.
    /// </summary>
    public override void AddHealth(float value)
    {
        base.AddHealth(value);
        animators.ForEach(item => item.SetBool("LeftPush", false));
        animators.ForEach(item => item.SetBool("RightPush", false));
        animators.ForEach(item => item.SetBool("MoveAway", false));
        animators.ForEach(item => item.SetBool("Move", false));
        animators.ForEach(item => item.SetBool("Regeneration", true));
    }

    public Vector2 GetVelocity() => rb2.velocity;

    /// <summary>
    /// Spawns 44 units from the central body at the inherited elysiumRotation angle, plus or minus
    /// 2°. Example: 30° gives 28° or 32°.
    /// </summary>
    public Trolley BuildTrolley()
    {
        RandomSound();

        Vector3 pos = Quaternion.Euler(0, 0, elysiumRotation.eulerAngles.z + Mathf.Sign(Random.Range(-1f, 1f)) * 2f) * new Vector2(44f, 0f);
        pos += SC.System.elysiumT.position;
        var trolley = SC.System.spawner.CreateTrolley(pos);
        trolley.name = gameObject.name + "'s trolley";

        return trolley;
    }

    public void BuildDistributor()
    {
        RandomSound();

        // Places the distributor 44.5 units out at the robot's own angle around the central body
        // (z + 90).
        SC.System.spawner.CreateDistributor(SC.System.elysiumT.position + Quaternion.Euler(0, 0, transform.eulerAngles.z + 90f) * new Vector2(44.5f, 0f));
    }

    public float GetLightAngle() => lightAntenna.eulerAngles.z;

    public Transform GetLightTransform() => lightAntenna;
    #endregion
}
