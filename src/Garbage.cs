/*
 * An enemy vehicle that drives around the body referenced by SC.System.elysiumT and turns
 * collected boxes into junk boxes. Its GarbageAI, started in Start, steers it through Move and
 * MoveToAngle and hands it boxes through Production. The animator then fires its Production
 * trigger, and CreateJunk clears the busy flag and ejects the result. Each physics step keeps the
 * body upright relative to Elysium and spins its wheels. On death it drops loot, grants XP and
 * removes its AI before destroying itself.
 */
using UnityEngine;
using Assets;
using GeneralNameSpace;
public class Garbage : Enemy
{
    [Header("Elements")]
    public Transform[] wheels;
    public SpriteRenderer boxIn;
    public SpriteRenderer boxOut;
    public Transform junkWheel;
    public GarbageAI garbageAI { get; private set; }
    private bool isRight;
    private bool isProduction;
    private const float MOVE_SPEED = 1200f;
    void Awake()
    {
        type = GeneralNameSpace.SpaceType.Garbage;
        rb2 = GetComponent<Rigidbody2D>();
        animator = GetComponent<Animator>();
        animator.SetLayerWeight(1, 1f);
        collider = GetComponent<Collider2D>();
        // Fixed hierarchy path: the AI component must sit on child 1 of child 0.
        garbageAI = transform.GetChild(0).GetChild(1).gameObject.GetComponent<GarbageAI>();
        sprites = new System.Collections.Generic.List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());
        health = fullHealth = 10000f;
        xp = 250;
    }
    void Start()
    {
        garbageAI.Init(this);
    }
    void FixedUpdate()
    {
        FixedRotateToElysium();
        FixedWheelMotion();
        junkWheel.Rotate(0f, 0f, 100f * Time.fixedDeltaTime);
    }
    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (!isDead)
        {
            health -= dmg.damage;
            if (health <= 0)
            {
                isDead = true;
                // Death spawns three huge explosions and five PartsBox drops within 2 units,
                // counts one kill in stats slot 9 and grants 250 XP.
                for (int i = 0; i < 3; i++)
                {
                    SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Huge, (Vector2)transform.position + Random.insideUnitCircle * 2);
                }
                for (int i = 0; i < 5; i++)
                {
                    SC.System.spawner.Create(GeneralNameSpace.SpaceType.PartsBox, (Vector2)transform.position + Random.insideUnitCircle * 2);
                }
                SC.System.spawner.CreatePartsExplosion(transform.position, 40, 0.5f);
                SC.System.uiController.objectsUI[this].DisableObjectUI();
                SystemStatus.status.stats[9]++;
                SystemStatus.AddXP(xp);
                ResourceInfo.Add(part.transform.position, xp, GeneralNameSpace.ResourceInfoMode.XP);
                // Releases the AI task before the object is destroyed.
                garbageAI.RemoveAI();
                Destroy(gameObject);
            }
            else
            {
                DamageInfo.Add(part.transform.position, dmg.damage.ToString());
                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                SC.System.spawner.CreatePartsExplosion(dmg.damagePoint, Random.Range(2, 5), 0.1f);
                SC.System.spawner.CreateExplosion(GeneralNameSpace.ExplosionType.Sparks, dmg.damagePoint);
                // Forwards the hit to the current AI state, if one is set.
                garbageAI.activeState?.GetDamage(dmg);
            }
        }
    }
    private void FixedRotateToElysium()
    {
        Vector2 target = SC.System.elysiumT.transform.position - transform.position;
        float zAngle = Mathf.Atan2(target.y, target.x) * Mathf.Rad2Deg;
        rb2.SetRotation(zAngle + 90f);
    }
    private void FixedWheelMotion()
    {
        float localDirectionX = rb2.transform.GetChild(0).InverseTransformDirection(rb2.velocity.normalized).x;
        for (int i = 0; i < wheels.Length; i++)
        {
            wheels[i].Rotate(0, 0, Time.fixedDeltaTime * Mathf.Abs(rb2.velocity.magnitude) * -localDirectionX * 70f);
        }
    }
    public void Move(Vector2 move)
    {
        // Mathf.Sign returns 1 for 0, so zero input faces right. The force is a constant
        // MOVE_SPEED times the step, or 24 at 0.02 s.
        FaceTo(Mathf.Sign(move.x) > 0 ? true : false);
        rb2.AddForce(Mathf.Sign(move.x) * transform.right * MOVE_SPEED * Time.fixedDeltaTime);
    }
    public void MoveToAngle(float angle, float speed = 1f)
    {
        float deltaAngle = DeltaAngle(angle);
        // Example: at 30 degrees with a target of 90, delta is 60, so Move gets -1 and drives
        // along -transform.right.
        Move(new Vector2(Mathf.Sign(-deltaAngle), 0));
    }
    public void MoveToAngle(Vector2 target, float speed = 1f)
    {
        // Compares the target's angle around Elysium with this body's angle, both measured from
        // its centre.
        Vector2 delta = target - (Vector2)SC.System.elysium.transform.position;
        float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
        Vector2 epos = transform.position - SC.System.elysium.transform.position;
        float robotAngle = Mathf.Atan2(epos.y, epos.x) * Mathf.Rad2Deg;
        float deltaAngle = Mathf.DeltaAngle(robotAngle, angle);
        Move(new Vector2(Mathf.Sign(-deltaAngle), 0));
    }
    public float DeltaAngle(float angle, bool abs = false)
    {
        // Body z plus 90 equals this body's angle as seen from Elysium, since FixedRotateToElysium
        // sets z to the inward direction plus 90. DeltaAngle wraps the difference to -180..180.
        float delta = Mathf.DeltaAngle((transform.rotation.eulerAngles.z + 90) % 360, angle);
        if(abs) {return Mathf.Abs(delta);}
        return delta;
    }
    public float DeltaAngle(Vector3 target, bool abs = false)
    {
        Vector2 delta = target - SC.System.elysium.transform.position;
        float angle = Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg;
        float deltaAngle = Mathf.DeltaAngle(transform.rotation.eulerAngles.z + 90, angle);  
        if(abs) {return Mathf.Abs(deltaAngle);}
        return deltaAngle;
    }
    public float DeltaDistance(Vector3 target)
    {
        return((Vector2)(target - transform.position)).magnitude;
    }
    public void FaceTo(bool right)
    {
        isRight = right;
        transform.GetChild(0).localRotation = Quaternion.Euler(0, right ? 180 : 0, 0);
    }
    public void Production(Box box)
    {
        // Accepts one box at a time; other boxes are ignored and left in place until CreateJunk
        // clears isProduction.
        if (!isProduction)
        {
            boxIn.sprite = box.GetComponentInChildren<SpriteRenderer>().sprite;
            box.Collect();
            isProduction = true;
            // The Production trigger fires one second after the box is collected.
            this.CustomInvoke(() => { animator.SetTrigger("Production"); }, 1f);
        }
    }
    public void CreateJunk()
    {
        isProduction = false;
        Box newBox = SC.System.spawner.Create(GeneralNameSpace.SpaceType.JunkBox, boxOut.transform.position) as Box;
        newBox.GetComponentInChildren<SpriteRenderer>().sprite = boxOut.sprite;
        newBox.transform.localRotation = boxOut.transform.rotation;
        // Pushes along child 0's right, which FaceTo flips, so the launch direction follows the
        // facing.
        newBox.Push(transform.GetChild(0).right, 2000f);
    }
}
