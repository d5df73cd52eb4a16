/*
 * Launches AutoRocket prefabs under SC.System.spaceT. Shot picks one rocket or a burst of three by
 * mode, and each rocket copies this gun's settings through Init. SetWeapon must run before
 * shooting so the copies carry the owner and the weapon.
 */
using System.Collections;
using UnityEngine;

public class AutoRocketGun : Weapon
{
    public AutoRocketGunSettings settings;

    /// <summary>
    /// Fills the settings that every later rocket copies.
    /// </summary>
    public override void SetWeapon(SpaceObject owner)
    {
        settings.owner = owner;
        settings.weapon = this;
    }

    public override void Shot(Transform target)
    {
        switch (settings.mode)
        {
            case AutoRocketGunSettings.AutoRocketGunMode.Single:
                SingleShot(target);
                break;
            case AutoRocketGunSettings.AutoRocketGunMode.Triple:
                TripleShot(target);
                break;
        }
    }

    void SingleShot(Transform target)
    {
        var missile = Instantiate(prefab, SC.System.spaceT);

        missile.transform.position = transform.position;

        // Each flag adds 180 degrees and % 360 wraps the result: z 300 with flipZ gives 480 % 360
        // = 120. The z angle also gets up to 10 degrees of random spread.
        float x = (transform.rotation.eulerAngles.x + (flipX ? 180 : 0)) % 360;
        float y = (transform.rotation.eulerAngles.y + (flipY ? 180 : 0)) % 360;
        float z = (UnityEngine.Random.Range(-10f, 10f) + transform.rotation.eulerAngles.z + (flipZ ? 180 : 0)) % 360;
        
        missile.transform.rotation = Quaternion.Euler(x, y, z);

        // The target is stored in the shared settings only so that Init copies it into the rocket.
        settings.target = target;

        missile.GetComponent<AutoRocket>().Init(settings);
    }

    void TripleShot(Transform target)
    {
        StartCoroutine(InstantiateMissiles(target));
    }

    /// <summary>
    /// Fires three rockets 0.3 seconds apart. Each one takes the gun's position and rotation at the
    /// moment it spawns.
    /// </summary>
    IEnumerator InstantiateMissiles(Transform _target)
    {
        for (int i = 0; i < 3; i++)
        {
            var missile = Instantiate(this.prefab, SC.System.spaceT);

            missile.transform.position = this.transform.position;

            float x = (this.transform.rotation.eulerAngles.x + (flipX ? 180 : 0)) % 360;
            float y = (this.transform.rotation.eulerAngles.y + (flipY ? 180 : 0)) % 360;
            float z = (UnityEngine.Random.Range(-10f, 10f) + this.transform.rotation.eulerAngles.z + (flipZ ? 180 : 0)) % 360;
        
            missile.transform.rotation = Quaternion.Euler(x, y, z);
            
            this.settings.target = _target;

            missile.GetComponent<AutoRocket>().Init(this.settings);

            yield return new WaitForSeconds(0.3f);
        }
    }
}
