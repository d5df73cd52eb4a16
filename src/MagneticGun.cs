/*
 * Gun that fires one Magnet per Shot, aimed along its own rotation with a 180° turn on each
 * flagged axis, and passes its settings, including owner and weapon set by SetWeapon, to the
 * projectile.
 */
using GeneralNameSpace;
using System;
using UnityEngine;

public class MagneticGun : Weapon
{
	public MagneticGunSettings settings;

	public override void SetWeapon(SpaceObject owner)
	{
		settings.owner = owner;
		settings.weapon = this;
	}

	public override void Shot()
	{
		MultiShot();
	}

	private void MultiShot()
	{
		var bullet = GameObject.Instantiate(prefab, SC.System.spaceT);
		bullet.transform.position = transform.position;
		// Each flagged axis turns half a circle, modulo 360: z at 270 with flipZ gives 450 % 360 =
		// 90.
		var x = (transform.rotation.eulerAngles.x + (flipX ? 180 : 0)) % 360;
		var y = (transform.rotation.eulerAngles.y + (flipY ? 180 : 0)) % 360;
		var z = (transform.rotation.eulerAngles.z + (flipZ ? 180 : 0)) % 360;
		bullet.transform.rotation = Quaternion.Euler(x, y, z);
		bullet.GetComponent<Magnet>().Init(settings);
	}
}

[Serializable]
public class MagneticGunSettings
{
	public float startSpeed;
	public float damage;
	public float lifeTime;
	public float forcePower;

	public int minMagnet;
	public int maxMagnet;

	[HideInInspector] public SpaceObject owner;
	[HideInInspector] public Weapon weapon;
}
