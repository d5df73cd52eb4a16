/*
 * Moves every child of an ambient transform around the point SC.System.elysiumT, following how far
 * the player's first child turned since the last update. The constructor stores that starting
 * angle and gives each piece a random speed factor. AmbientUpdate is then called once per frame,
 * and each call rewrites the stored angle.
 */
using UnityEngine;
using GeneralNameSpace;

public class AmbientParellel
{
    private struct AmbientPiece
    {
        public Transform transform;
        public float factor;
    }
    private AmbientPiece[] ambientList;
    private float previousPlayerAngle;
    private float angleDiff;
    private float angle;

    private Vector2 vectorToTarget;
    
    public AmbientParellel(Transform ambientTransform)
    {
        ambientList = new AmbientPiece[ambientTransform.childCount];
        for (int i = 0; i < ambientList.Length; i++)
        {
            ambientList[i].transform = ambientTransform.GetChild(i);
            // A factor between 1 and 3 scales the player's turn, so pieces drift at different
            // rates.
            ambientList[i].factor = Random.Range(1f, 3f);

            // Flattens z to 0, keeping x and y.
            ambientTransform.GetChild(i).localPosition = new Vector3(ambientTransform.GetChild(i).localPosition.x, ambientTransform.GetChild(i).localPosition.y, 0f);
        }

        previousPlayerAngle = SC.System.PlayerTransform.GetChild(0).eulerAngles.z % 360f; //0° - 360°
    }

    public void AmbientUpdate()
    {
        for (int i = 0; i < ambientList.Length; i++)
        {
            // DeltaAngle gives the signed shortest turn, so a player going from 350° to 10° yields
            // 20, and a factor of 2 makes it 40.
            angleDiff = Mathf.DeltaAngle(previousPlayerAngle, SC.System.PlayerTransform.GetChild(0).eulerAngles.z % 360f) * ambientList[i].factor;
            vectorToTarget = SC.System.elysiumT.position - ambientList[i].transform.position;

            // A lerp weight of Time.deltaTime moves the piece only a small part of angleDiff each
            // frame. The +90 offsets the sprite's own rotation.
            angle = Mathf.LerpAngle((ambientList[i].transform.eulerAngles.z + 90f) % 360f, (ambientList[i].transform.eulerAngles.z + 90f + angleDiff) % 360f, Time.deltaTime);
            ambientList[i].transform.localPosition = Quaternion.Euler(new Vector3(0f, 0f, angle % 360f)) * new Vector3(vectorToTarget.magnitude, 0f, 0f);

            // Recomputed after the move, so the facing uses the new position.
            vectorToTarget = SC.System.elysiumT.position - ambientList[i].transform.position;
            ambientList[i].transform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan2(vectorToTarget.y, vectorToTarget.x) * Mathf.Rad2Deg + 90f);
        }     
        // Stored after the loop, so every piece in one update compares against the same previous
        // angle.
        previousPlayerAngle = SC.System.PlayerTransform.GetChild(0).eulerAngles.z % 360f;
    }
}
