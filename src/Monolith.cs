/*
 * A fixed object, kept turned toward Elysium, that opens once when an Astronaut enters the trigger
 * on its second child. After five seconds it runs 60 ticks that alternate between granting growing
 * XP and spawning drones near the Elysium surface, then fades out and destroys itself. Reaching
 * zero health starts the same fade, which first stops the reward loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GeneralNameSpace;
using Assets;

public class Monolith : SpaceObject 
{
	private TriggerHandler interactions;
	private Coroutine experiencePoints;
	private bool opened;
	private float timerCounter;
	private Vector2 spawnPos;
 
	private void Awake()
	{
		type = SpaceType.Monolith;

		rb2 = GetComponent<Rigidbody2D>();
		sprites = new List<SpriteRenderer>(GetComponentsInChildren<SpriteRenderer>(true));
		animator = GetComponentInChildren<Animator>();

		// A TriggerHandler is added to the second child at runtime, and its event is routed to
		// TriggerEnter.
		interactions = transform.GetChild(1).transform.gameObject.AddComponent<TriggerHandler>();
		interactions.TriggerEntered += TriggerEnter;

		health = fullHealth = 1000;
	}  
	private void FixedUpdate()
	{
		FixedRotateToElysium();
	}
	private void FixedRotateToElysium()
	{
		Vector3 vectorToTarget = SC.System.elysiumT.transform.position - transform.position;
		float angle = Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg;
		GetComponent<Rigidbody2D>().SetRotation(angle + 90);
	}

	public override void GetDamage(SpaceDamage dmg, SpaceBody part) 
	{   
		health -= dmg.damage;
		if (!isDead)
		{
			if (health <= 0)
			{
				isDead = true; 

				SC.System.uiController.RemoveObjectUI(this);
				SC.System.spawner.CreateExplosion(ExplosionType.Huge, transform.position);
				SC.System.spawner.CreateExplosion(ExplosionType.Rock, transform.position); 

				StartCoroutine(FadeOut()); 
			} 
			else
			{
				SC.System.spawner.CreateExplosion(ExplosionType.Sparks, dmg.damagePoint);
				SC.System.uiController.objectsUI[this]?.UpdateObjectUI();
			}
		}
	}


	private void TriggerEnter(Collider2D collision)
	{
		SpaceObject obj = collision.gameObject.GetComponent<SpaceObject>();
		// opened ensures the reward sequence starts at most once.
		if (opened == false && obj != null && obj is Astronaut)
		{ 
			opened = true; 
			animator.SetTrigger("Active"); 
			Notifications.Add(GC.main.localization.GetText("MONOLITH_FOUND"), true); 
			experiencePoints = StartCoroutine(ExperiencePoints());
		}
	}

	private IEnumerator ExperiencePoints()
	{
		yield return new WaitForSeconds(5);
		// Even ticks grant i+1 XP: 1, 3, 5 and so on up to 59, which totals 900 over 30 ticks. Odd
		// ticks spawn a drone only while fewer than 25 Drone components sit under spaceT. Each
		// tick waits 1 to 2 seconds.
		for (int i = 0; i < 60; i++)
		{
			if (i % 2 == 0)
			{
				SystemStatus.AddXP(i + 1);
				ResourceInfo.Add((Vector2)transform.position + Random.insideUnitCircle, i + 1, ResourceInfoMode.XP);
			}
			else if (SC.System.spaceT.GetComponentsInChildren<Drone>().Length < 25)
			{
				// The drone is placed at ELYSIUM_RADIUS plus 15 to 19 units from the Elysium
				// centre (the integer Random.Range excludes 20). Its angle is the z angle of
				// elysiumRotation with up to 10 degrees of random spread either way.
				spawnPos = SC.System.elysiumT.position + Quaternion.Euler(0, 0, elysiumRotation.eulerAngles.z + Random.Range(-10f, 10f)) * (Vector3)new Vector2(SC.ELYSIUM_RADIUS + Random.Range(15, 20), 0);
				SC.System.spawner.Create(SpaceType.Drone, spawnPos);
			}
			yield return new WaitForSeconds(Random.Range(1f, 2f));
		}

		StartCoroutine(FadeOut());
	}

	private IEnumerator FadeOut()
	{ 
		// Stops the reward loop, so no XP or drones appear while fading.
		if (experiencePoints != null) StopCoroutine(experiencePoints);
		float timer = 0;
		float duration = 5;
		UnityEngine.Experimental.Rendering.Universal.Light2D light2D = GetComponentInChildren<UnityEngine.Experimental.Rendering.Universal.Light2D>();
		float intensity = light2D.intensity;
		animator.enabled = false;

		// Alpha and light intensity fall linearly over 5 seconds; at 2.5 s both are at half.
		while (timer < duration)
		{
			timer += Time.deltaTime;
			sprites.ForEach(item => { item.color = new Color(1, 1, 1, 1 - timer / duration); });
			light2D.intensity = intensity - timer / duration * intensity;
			yield return null;
		}

		SC.System.uiController.RemoveObjectUI(this);
		Destroy(gameObject);
	} 
}
