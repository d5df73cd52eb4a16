/*
 * Spins an object about z and moves it along its own right axis each late frame; because that axis
 * turns with it, nonzero speeds give a curved path. factor is read by DynamicObjects for parallax.
 */
using UnityEngine;

public class DynamicObject : MonoBehaviour
{
    public float factor = 1f;

    //Rotation
    public float rotationSpeed;
    public float positionSpeed;

    public SpriteRenderer rnd { get; private set; }

    private void Awake()
    {
        rnd = GetComponent<SpriteRenderer>();
    }

    private void LateUpdate()
    {
        transform.Rotate(0f, 0f, rotationSpeed * Time.deltaTime);
        transform.position += transform.right * positionSpeed * Time.deltaTime;  
    }
}
