/*
 * Gun that fires Rocket projectiles in one of two modes: a single rocket, or three rockets 0.2
 * seconds apart from a coroutine. Each rocket is aimed along the gun's rotation with 180° flips on
 * flagged axes. The settings object, with owner and weapon filled in by SetWeapon, goes to every
 * rocket. Each rocket builds its own copy in Rocket.Init.
 */
using GeneralNameSpace;
using System;
using System.Collections;
using UnityEngine;

public class RocketGun : Weapon
{
	public RocketGunSettings settings;

	public override void SetWeapon(SpaceObject owner)
	{
		settings.owner = owner;
		settings.weapon = this;
	}
	public override void Shot()
	{
		switch (settings.mode)
		{
			case RocketGunSettings.RocketGunMode.Single:
				{
					SingleShot();
					break;
				}
			case RocketGunSettings.RocketGunMode.Triple:
				{
					TripleShot();
					break;
				}
		}
	}

	private void SingleShot()
	{
		var bullet = GameObject.Instantiate(prefab, SC.System.spaceT);
		bullet.transform.position = transform.position;
		// Each flagged axis adds 180° modulo 360, so an x of 200 with flipX becomes 20.
		var x = (transform.rotation.eulerAngles.x + (flipX ? 180 : 0)) % 360;
		var y = (transform.rotation.eulerAngles.y + (flipY ? 180 : 0)) % 360;
		var z = (transform.rotation.eulerAngles.z + (flipZ ? 180 : 0)) % 360;
		bullet.transform.rotation = Quaternion.Euler(x, y, z);
		bullet.GetComponent<Rocket>().Init(settings);
	}

	private void TripleShot()
	{
		StartCoroutine(TripleShotC());
	}

	IEnumerator TripleShotC()
	{
		// Position and rotation are read anew for each rocket, so later rockets follow the gun as
		// it moves during the 0.2-second gaps.
		for (int i = 0; i < 3; i++)
		{
			var bullet = GameObject.Instantiate(prefab, SC.System.spaceT);
			bullet.transform.position = transform.position;
			var x = (transform.rotation.eulerAngles.x + (flipX ? 180 : 0)) % 360;
			var y = (transform.rotation.eulerAngles.y + (flipY ? 180 : 0)) % 360;
			var z = (transform.rotation.eulerAngles.z + (flipZ ? 180 : 0)) % 360;
			bullet.transform.rotation = Quaternion.Euler(x, y, z);
			bullet.GetComponent<Rocket>().Init(settings);
			yield return new WaitForSeconds(0.2f);
		}
	}
}

[Serializable]
public class RocketGunSettings
{
	public float speed;
	public float damage;
	public float lifeTime;
	public float forcePower;
	/// <summary>
	/// Chooses which fire routine Shot uses.
	/// </summary>
	public RocketGunMode mode;

	[HideInInspector] public SpaceObject owner;
	[HideInInspector] public Weapon weapon;

	public enum RocketGunMode
    {
		Single,
		Triple
    }
}
