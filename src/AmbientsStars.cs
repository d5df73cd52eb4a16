/*
 * Scatters the child transforms across a band around the world origin at start. Each late frame it
 * shifts every one of them by its own multiple of the camera's movement, to fake depth. Any star
 * that drifts too far from the player is moved back onto a ring around the player. The camera
 * position from the previous frame is kept so each frame works from that frame's camera delta.
 */
using UnityEngine;

public class AmbientsStars : MonoBehaviour
{
    /// <summary>
    /// Pairs a child transform with its parallax multiplier, drawn between 0.5 and 3.
    /// </summary>
    public class AmbientStar
    {
        public Transform object_transform;
        public float object_multi;
    }

    AmbientStar[] stars;
    Vector3 offset;
    Vector3 prevCam;

    private void Start()
    {
        stars = new AmbientStar[transform.childCount];
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject star = transform.GetChild(i).gameObject;
            // x spans ±2.9 and y ±1 times the orthographic size; with size 5, stars land in x
            // −14.5..14.5 and y −5..5.
            float x = Random.Range(-2.9f * Camera.main.orthographicSize, 2.9f * Camera.main.orthographicSize);
            float y = Random.Range(-1f * Camera.main.orthographicSize, 1f * Camera.main.orthographicSize);
            star.transform.position = new Vector2(x, y);
            stars[i] = new AmbientStar();
            stars[i].object_transform = star.transform;
            stars[i].object_multi = Random.Range(0.5f, 3f);
        }
    }

    private void LateUpdate()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            offset = prevCam - SC.System.mainCamera.transform.position;
            // The result is multi × (camera − prevCam), and Lerp with t = deltaTime moves the star
            // by that times deltaTime. For example, camera moves 1 right, multi 2, deltaTime 0.02,
            // so the star moves 0.04 right.
            offset *= -stars[i].object_multi;
            stars[i].object_transform.position = Vector3.Lerp(stars[i].object_transform.position, stars[i].object_transform.position + offset, Time.deltaTime);

            // Distance ignores z. With orthographic size 5, a star farther than 15 from the player
            // is moved to a random angle, 11.5 to 14.5 away.
            if (((Vector2)(stars[i].object_transform.position - SC.System.PlayerTransform.position)).magnitude > 3f * SC.System.mainCamera.orthographicSize)
            {
                float x = Random.Range(2.3f * SC.System.mainCamera.orthographicSize, 2.9f * SC.System.mainCamera.orthographicSize);
                Vector2 spawnPos = new Vector2(x, 0);
                stars[i].object_transform.position = SC.System.PlayerTransform.position + (Quaternion.Euler(0, 0, Random.Range(0f, 360f)) * spawnPos);
            }
        }
        // Stored after the loop so every star in a frame uses the same camera delta.
        prevCam = SC.System.mainCamera.transform.position;
    }
}
