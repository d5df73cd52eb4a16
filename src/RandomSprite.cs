/*
 * On Awake, gives the object's SpriteRenderer one entry of sprites chosen at random; the integer
 * Random.Range excludes the upper bound.
 */
using UnityEngine;

//Class for random sprites
public class RandomSprite : MonoBehaviour
{
    #region Fields

    //Sprite array
    public Sprite[] sprites;
    #endregion

    #region System methods

    //Awake
    private void Awake()
    {
        GetComponent<SpriteRenderer>().sprite = sprites[Random.Range(0, sprites.Length)];
    }
    #endregion

    #region Inner methods
    #endregion
}
