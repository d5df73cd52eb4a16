/*
 * Fires a single grenade per Shot, aimed along the gun's rotation with the flip flags and no
 * spread. SetWeapon must run first so each grenade's copy of the settings carries the owner.
 */
using UnityEngine;

public class GranateGun : Weapon
{
    public GranateGunSettings settings;

    public override void SetWeapon(SpaceObject owner)
    {
        settings.owner = owner;
        settings.weapon = this;
    }

    public override void Shot()
    {
        MultiShot();
    }

    void MultiShot()
    {
        var missile = Instantiate(this.prefab, SC.System.spaceT);

        missile.transform.position = transform.position;

        float x = (transform.rotation.eulerAngles.x + (flipX ? 180 : 0)) % 360;
        float y = (transform.rotation.eulerAngles.y + (flipY ? 180 : 0)) % 360;
        // Each flag adds 180 degrees, wrapped by % 360.
        float z = (transform.rotation.eulerAngles.z + (flipZ ? 180 : 0)) % 360;
        
        missile.transform.rotation = Quaternion.Euler(x, y, z);

        missile.GetComponent<Granate>().Init(settings);
    }
}
