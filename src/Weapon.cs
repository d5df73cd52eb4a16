/*
 * Base for all guns: SetWeapon must bind the owner before firing. Each Shot overload only logs
 * unless a subclass overrides it. A plain Shot() call binds to the parameterless overload, not the
 * one with a default argument.
 */
using GeneralNameSpace;
using UnityEngine;

public abstract class Weapon : MonoBehaviour
{
	public GameObject prefab;
	public bool isAnonymous;
	public bool flipX;
	public bool flipY;
	public bool flipZ;
	

	public abstract void SetWeapon(SpaceObject owner);

	public virtual void Shot()
	{
		Debug.Log("Unimplemented shot");
	}

	public virtual void Shot(Vector2 vector2)
	{
		Debug.Log("Unimplemented shot");
	}

	public virtual void Shot(LaserGunSpecial special = LaserGunSpecial.Normal)
	{
		Debug.Log("Unimplemented shot");
	}

	public virtual void Shot(Transform target)
	{
		Debug.Log("Unimplemented shot");
	}
}
