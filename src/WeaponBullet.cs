/*
 * Base for projectiles; each subclass's Awake fills rb2.
 */
using UnityEngine;

public class WeaponBullet : MonoBehaviour
{
	protected Rigidbody2D rb2;
}
