/*
 * Fires one LaserBombMissile per Shot, aimed along the gun's rotation with the flip flags. The
 * missile starts with a bounce count of 0, and SetWeapon must run first because the missile later
 * spawns more copies of this gun's prefab.
 */
using UnityEngine;

public class LaserBombGun : Weapon
{
    public LaserBombGunSettings settings;

    public override void SetWeapon(SpaceObject owner)
    {
        settings.owner = owner;
        settings.weapon = this;
    }

    public override void Shot()
    {
        var missile = Instantiate(this.prefab, SC.System.spaceT);

        missile.transform.position = transform.position;

        float x = (transform.rotation.eulerAngles.x + (flipX ? 180 : 0)) % 360;
        float y = (transform.rotation.eulerAngles.y + (flipY ? 180 : 0)) % 360;
        float z = (transform.rotation.eulerAngles.z + (flipZ ? 180 : 0)) % 360;
        
        missile.transform.rotation = Quaternion.Euler(x, y, z);

        // The bounce count defaults to 0, which makes Init scale the speed.
        missile.GetComponent<LaserBombMissile>().Init(settings);
    }
}
