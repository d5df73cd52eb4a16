/*
 * Fires LaserMissile prefabs in one of three patterns set by settings.mode. Shot() forwards with
 * the Normal special. Every missile gets the same settings and the special through Init, and
 * SetWeapon must run first so they carry the owner.
 */
using System.Collections;
using UnityEngine;

public class LaserGun : Weapon
{
    public LaserGunSettings settings;

    public override void SetWeapon(SpaceObject owner)
    {
        settings.owner = owner;
        settings.weapon = this;
    }

    public override void Shot()
    {
        Shot(GeneralNameSpace.LaserGunSpecial.Normal);
    }

    /// <summary>
    /// If a mode isn't listed below, nothing is fired.
    /// </summary>
    public override void Shot(GeneralNameSpace.LaserGunSpecial special = GeneralNameSpace.LaserGunSpecial.Normal)
    {
        switch (this.settings.mode)
        {
            case GeneralNameSpace.LaserGunMode.Pistol:
                PistolShot(special);
                break;
            case GeneralNameSpace.LaserGunMode.Carabine:
                CarabineShot(special);
                break;
            case GeneralNameSpace.LaserGunMode.Shotgun:
                ShotgunShot(special);
                break;
        }
    }

    void PistolShot(GeneralNameSpace.LaserGunSpecial special)
    {
        var missile = Instantiate(this.prefab, SC.System.spaceT);

        missile.transform.position = transform.position;

        float x = (transform.rotation.eulerAngles.x + (flipX ? 180 : 0)) % 360;
        float y = (transform.rotation.eulerAngles.y + (flipY ? 180 : 0)) % 360;
        float z = (transform.rotation.eulerAngles.z + (flipZ ? 180 : 0)) % 360;
        
        missile.transform.rotation = Quaternion.Euler(x, y, z);

        missile.GetComponent<LaserMissile>().Init(settings, special);
    }

    void CarabineShot(GeneralNameSpace.LaserGunSpecial special)
    {
        StartCoroutine(InstantiateMissiles(special));
    }

    void ShotgunShot(GeneralNameSpace.LaserGunSpecial special)
    {
        // TripleDamage fires one larger pellet with no spread. Otherwise three smaller pellets
        // spread out.
        for (int i = 0; i < (special == GeneralNameSpace.LaserGunSpecial.TripleDamage ? 1 : 3); i++)
        {
            var missile = Instantiate(prefab, SC.System.spaceT);

            missile.transform.position = transform.position;

            float x = (transform.rotation.eulerAngles.x + (flipX ? 180 : 0)) % 360;
            float y = (transform.rotation.eulerAngles.y + (flipY ? 180 : 0)) % 360;
            // The integer Random.Range excludes its maximum, so the spread is -10 to 9 whole
            // degrees.
            float z = (transform.rotation.eulerAngles.z + 
                       (special == GeneralNameSpace.LaserGunSpecial.TripleDamage ? 0 :
                           UnityEngine.Random.Range(-10, 10)) + (flipZ ? 180 : 0)) % 360;

            missile.transform.rotation = Quaternion.Euler(x, y, z);
            // A TripleDamage pellet is scaled to 0.9, and a normal pellet to 0.5.
            float scale = special == GeneralNameSpace.LaserGunSpecial.TripleDamage ? 0.9f : 0.5f;
            missile.transform.localScale = new Vector3(scale,scale,1f);

            missile.GetComponent<LaserMissile>().Init(settings, special);
        }
    }

    /// <summary>
    /// This is the carbine burst. Normal fires 3 shots 0.15 seconds apart, and TripleMissile fires
    /// 9 shots 0.1 seconds apart. Each shot takes the gun's current pose plus up to 1 degree of
    /// jitter.
    /// </summary>
    IEnumerator InstantiateMissiles(GeneralNameSpace.LaserGunSpecial special)
    {
        for (int i = 0; i < (special == GeneralNameSpace.LaserGunSpecial.TripleMissile ?3*3 : 3); i++)
        {
            var missile = Instantiate(this.prefab, SC.System.spaceT);

            missile.transform.position = this.transform.position;

            float x = (this.transform.rotation.eulerAngles.x + (flipX ? 180 : 0)) % 360;
            float y = (this.transform.rotation.eulerAngles.y + (flipY ? 180 : 0)) % 360;
            float z = (this.transform.rotation.eulerAngles.z + UnityEngine.Random.Range(-1.0f, 1.0f) + (flipZ ? 180 : 0)) % 360;
            
            missile.transform.rotation = Quaternion.Euler(x, y, z);

            missile.GetComponent<LaserMissile>().Init(this.settings, special);

            var delay = special == GeneralNameSpace.LaserGunSpecial.TripleMissile
                ? 0.1f
                : 0.15f;
            yield return new WaitForSeconds(delay);
        }
    }
}
