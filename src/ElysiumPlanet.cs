/*
 * Sets up the planet. Awake maps its first seven children to names by fixed index. Start builds
 * the plant, architecture, gravity and field helpers on those children, adds sprite masks, and
 * hooks the "rb2" child's collisions to dust effects. LateUpdate turns the light to match the
 * controlled object's elysiumRotation. Start relies on the dictionary that Awake fills.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using GeneralNameSpace;

public class ElysiumPlanet : MonoBehaviour
{
    /// <summary>
    /// Static, so the cap of three live dust effects is shared by all planets.
    /// </summary>
    private static int dustCount = 0;
    private Dictionary<string, Transform> children;

    private CircleCollider2D circleCollider;
    private TriggerHandler gravityTrigger;
    private CollisionHandler bodyCollider;

    public Architecture architecture { get; private set; }
    public Fields fields { get; private set; }
    public Gravity gravity { get; private set; }
    public Plants plants { get; private set; }

    void Awake()
    {
        children = new Dictionary<string, Transform>();
        // The hierarchy order must match these indices, and fewer than seven children makes
        // GetChild throw.
        children.Add("sprites", transform.GetChild(0));
        children.Add("rb2", transform.GetChild(1));
        children.Add("gravity", transform.GetChild(2));
        children.Add("architecture", transform.GetChild(3));
        children.Add("plants", transform.GetChild(4));
        children.Add("fields", transform.GetChild(5));
        children.Add("light", transform.GetChild(6));
    }

    void Start()
    {
        circleCollider = children["rb2"].GetComponent<CircleCollider2D>();

        plants = new Plants(children["plants"], 360);
        architecture = new Architecture(children["architecture"], 40);
        gravity = new Gravity(children["gravity"]);
        fields = new Fields(children["fields"], 40);

        CreateMasks();

        // The collision relay is added at runtime, so the prefab needs no handler of its own.
        bodyCollider = children["rb2"].gameObject.AddComponent<CollisionHandler>();
        bodyCollider.CollisionEntered += OnBodyEntered;
    }

    void LateUpdate()
    {
        RotateLight();
    }

    void CreateMasks()
    {
        SpriteRenderer[] renders = children["sprites"].GetComponentsInChildren<SpriteRenderer>();
        for (int i = 0; i < renders.Length; i++)
        {
            SpriteMask spriteMask = renders[i].gameObject.AddComponent<SpriteMask>();
            // Each mask is limited to the "Planet" sorting layer, between back order 100 and front
            // order 500.
            spriteMask.isCustomRangeActive = true;
            spriteMask.sprite = renders[i].sprite;
            spriteMask.frontSortingLayerID = SortingLayer.NameToID("Planet");
            spriteMask.frontSortingOrder = 500;
            spriteMask.backSortingLayerID = SortingLayer.NameToID("Planet");
            spriteMask.backSortingOrder = 100;
        }
    }

    void OnBodyEntered(Collision2D collision) //On body area enter can spawn Dust Effect
    {
        if (dustCount < 3)
        {
            SpaceObject obj = collision.gameObject.GetComponent<SpaceObject>();
            // Dust appears for SpaceObjects flagged isMakeDust that are visible, or for any
            // WeaponBullet.
            if (obj != null && obj.isMakeDust && obj.isVisible)
            {
                Vector3 position = collision.GetContact(0).point;
                // Atan2 of the vector from the contact to the planet centre, converted to degrees,
                // plus 90. A hit straight above the centre gives -90 + 90 = 0, so the dust points
                // outward.
                Quaternion rotation = Quaternion.Euler(0f, 0f, 360f * Mathf.Atan2(transform.position.y - position.y, transform.position.x - position.x) / (2 * Mathf.PI) + 90f);
                Dust(position, rotation);
            }
            else if (collision.gameObject.GetComponent<WeaponBullet>())
            {
                Vector3 position = collision.GetContact(0).point;
                Quaternion rotation = Quaternion.Euler(0f, 0f, 360f * Mathf.Atan2(transform.position.y - position.y, transform.position.x - position.x) / (2 * Mathf.PI) + 90f);
                Dust(position, rotation);
            }

        }
    }

    /// <summary>
    /// The duration is capped at 5 seconds, and the default is 2.
    /// </summary>
    public void Dust(Vector3 position, Quaternion rotation, float duration = 2f)
    {
        StartCoroutine(EffectCreate());

        IEnumerator EffectCreate()
        {
            // The coroutine runs synchronously up to its first yield, so the count rises before
            // OnBodyEntered can be called again.
            dustCount++;

            GameObject dust = Instantiate(SC.System.spawner.dustEffect);
            ParticleSystem dustSystem = dust.GetComponent<ParticleSystem>();

            dust.transform.position = position;
            dust.transform.rotation = rotation;

            dustSystem.Play();
            dust.name = "Dust " + dust.transform.position.ToString();

            if (duration > 5f)
                duration = 5f;
            yield return new WaitForSeconds(duration);
            Destroy(dust);
            dustCount--;
        }
    }

    public float DistanceToSurface(Transform t)
    {
        // Negative when the transform is inside the planet radius.
        return (t.position - transform.position).magnitude - SC.ELYSIUM_RADIUS;
    }

    public void RotateLight()
    {
        children["light"].transform.rotation = Quaternion.Euler(0f, 0f, SC.System.controledObject.elysiumRotation.eulerAngles.z);
    }
}
