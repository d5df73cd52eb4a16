/*
 * Breakable rock that carries an energy crate. It cracks when its health runs out or on its first
 * contact with an Elysium-layer collider. Cracking frees and scatters its RockPart children,
 * spawns an EnergyBox in the pose of the box transform, then destroys that transform's object and
 * the rock itself.
 */
using UnityEngine;

public class EnergyRock : SpaceObject
{
    /// <summary>
    /// Child whose position and rotation the spawned EnergyBox copies; it is destroyed when the
    /// rock cracks.
    /// </summary>
    public Transform box;
    private void Awake()
    {
        type = GeneralNameSpace.SpaceType.EnergyRock;

        rb2 = GetComponent<Rigidbody2D>();
        collider = GetComponent<Collider2D>();

        transform.rotation = Quaternion.Euler(0, 0, Random.Range(0, 360));

        // Integer Random.Range excludes its upper bound, so the mass is a whole number from 15 to
        // 19.
        rb2.mass = Random.Range(15, 20);

        health = fullHealth = 100;
    }
    public override void GetDamage(SpaceDamage dmg, SpaceBody part)
    {
        if (!isDead)
        {
            health -= dmg.damage;

            if (health <= 0)
            {
                isDead = true;
                RockCrack();
            }
        }
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        // The isDead check ensures RockCrack runs only once, whether damage or a collision comes
        // first.
        if(!isDead && collision.gameObject.layer == LayerMask.NameToLayer("Elysium"))
        {
            isDead = true;
            RockCrack();
        }
    }
    private void RockCrack()
    {
        AC.sound.Play(transform.position, "RockImpact");

        // Includes inactive parts; each is activated, moved under spaceT, made dynamic and pushed
        // away from the rock's centre with force 800.
        RockPart[] parts = transform.GetComponentsInChildren<RockPart>(true);

        rb2.simulated = false;

        for (int i = 0; i < parts.Length; i++)
        {
            parts[i].gameObject.SetActive(true);
            parts[i].transform.SetParent(SC.System.spaceT);
            parts[i].GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
            parts[i].GetComponent<Rigidbody2D>().simulated = true;

            parts[i].GetComponent<Collider2D>().enabled = true;

            parts[i].gameObject.GetComponent<RockPart>().PushRock(parts[i].transform.position - transform.position, 800);
        }

        SC.System.spawner.Create(GeneralNameSpace.SpaceType.EnergyBox, box.transform.position).transform.rotation = box.rotation;
        Destroy(box.gameObject);

        Destroy(gameObject);
    }
}
