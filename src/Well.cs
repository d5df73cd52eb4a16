/*
 * Builds a smaller enemy that walks around the elysium. Awake caches its components, its AI from
 * the second child, and its health, and Start hands it to WellAI. On every physics step it is
 * turned so that its up axis points away from the elysium. The movement and angle helpers work
 * like the Weaver's, and the first child is flipped to face the walking direction. Death comes
 * either from a lethal hit in GetDamage or from Boom.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using GeneralNameSpace;
using System.Collections.Generic;
using Assets;

public class Well : Enemy 
{
    public WellAI wellAI {get; private set;}
    const float MOVE_SPEED = 1500f;
    
/*____________________Init_Core___________________*/

    private void Awake() 
    {
        type = SpaceType.Well;
        rb2 = GetComponent<Rigidbody2D>();
        collider = GetComponent<Collider2D>();
        wellAI = transform.GetChild(1).GetComponent<WellAI>();
        // Sprites are gathered from the whole hierarchy, not from a single appearance child.
        sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>());

        health = fullHealth = 400;
        xp = 80;
    }
    private void Start() 
    {
        wellAI.Init(this);
    }
    private void FixedUpdate() 
    {
        FixedRotateToElysium();
    }

    override public void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        // Hits after death are ignored. A lethal hit spawns a normal explosion, parts, a parts box
        // and XP, then removes the AI and the object. Any other hit shows the damage and passes it
        // to the active WellAI state.
        if (!isDead)
        {
            health -= dmg.damage;
            if (health <= 0)
            {
                isDead = true;
                SC.System.spawner.CreateExplosion(ExplosionType.Normal, transform.position);
                SC.System.spawner.CreatePartsExplosion(transform.position, 20, 0.1f);
                SC.System.uiController.objectsUI[this].DisableObjectUI();
                SC.System.spawner.Create(SpaceType.PartsBox, transform.position);
                SystemStatus.AddXP(xp);
                ResourceInfo.Add(part.transform.position, xp, ResourceInfoMode.XP);
                wellAI.RemoveAI();
                GameObject.Destroy(gameObject);
            }
            else
            {
                DamageInfo.Add(part.transform.position, dmg.damage.ToString());
                SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
                SC.System.spawner.CreatePartsExplosion(transform.position, Random.Range(2, 5), 0.1f);
                SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);
                wellAI.activeState?.GetDamage(dmg);
            }
        }
    }

    void FixedRotateToElysium()
    {
        Vector2 direction = (Vector2)SC.System.elysiumT.position - (Vector2)transform.position;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        rb2.SetRotation(angle + 90f);
    }
    
/*____________________Movement_____________________*/

    public void Move(Vector2 move)
    {
        // FaceTo receives true when move.x is negative, so walking with -1 turns the first child
        // 180 degrees about y and mirrors it.
        FaceTo(move.x < 0);
        // The force runs along the body's own right axis: 1500 times the fixed step on each call.
        rb2.AddForce(Mathf.Sign(move.x) * transform.right * MOVE_SPEED * Time.fixedDeltaTime);
    }
    public void FaceTo(bool right)
    {
        transform.GetChild(0).localRotation = Quaternion.Euler(0, right ? 180 : 0, 0);
    }
    public void MoveToAngle(float angle, float speed = 1f)
    {
        float deltaTargetAngle = DeltaAngle(angle, false);
        // A positive signed gap walks with move.x = -1 and a negative gap with +1. A gap of
        // exactly 0 still walks with +1, because Unity's Mathf.Sign(0) returns 1.
        Move(new Vector2(Mathf.Sign(-deltaTargetAngle), 0));
    }
    public void MoveToAngle(Vector2 target, float speed = 1f)
    {
        Vector2 direction = target - (Vector2)SC.System.elysium.transform.position;
        float targetAngle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;

        Vector2 wellDirection = transform.position - SC.System.elysium.transform.position;
        float wellAngle = Mathf.Atan2(wellDirection.y, wellDirection.x) * Mathf.Rad2Deg;

        float deltaTargetAngle = Mathf.DeltaAngle(wellAngle, targetAngle);

        Move(new Vector2(Mathf.Sign(-deltaTargetAngle), 0));
    }

/*__________________Checker_Necessary_Tools____________________*/ 
    public float DeltaAngle(float angle, bool abs = false)
    {
        // Because the body is kept at the bearing toward the elysium plus 90, this facing bearing
        // equals the well's bearing from the elysium. For example, rotation 0 gives 90, and a
        // target of 100 then gives +10.
        float deltaTargetAngle = Mathf.DeltaAngle((transform.rotation.eulerAngles.z + 90f) % 360f, angle);
        return abs ? Mathf.Abs(deltaTargetAngle) : deltaTargetAngle;
    }

    public float DeltaAngle(Vector3 target, bool abs = false)
    {
        Vector2 direction = target - SC.System.elysium.transform.position;
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        float deltaTargetAngle = Mathf.DeltaAngle(transform.rotation.eulerAngles.z + 90f, angle);
        return abs ? Mathf.Abs(deltaTargetAngle) : deltaTargetAngle;
    }

    public float DeltaDistance(Vector3 target)
    {
        // This is the straight-line world distance, not the distance along the elysium surface.
        return (target - transform.position).magnitude;
    }
    
/*____________________AI_Tools_______________________*/  
    public void Boom()
    {
        // Boom marks the well as dead and removes its UI entry, AI and object, like a lethal hit.
        // It differs in using a Huge explosion and granting no XP, parts or parts box.
        isDead = true;
        SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
        SC.System.uiController.objectsUI[this].DisableObjectUI();
        wellAI.RemoveAI();
        GameObject.Destroy(gameObject);
    }
}
