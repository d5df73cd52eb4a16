/*
 * Base for per-object UI kept in UIController.objectsUI: subclasses supply UpdateObjectUI, and the
 * base hides the object or destroys it, ignoring a null reference on destroy.
 */
using UnityEngine;

namespace Assets
{
    public abstract class ObjectUI : MonoBehaviour
    {
        public abstract void UpdateObjectUI();

        public void DisableObjectUI()
        {
            gameObject.SetActive(false);
        }

        public void DestroyObjectUI()
        {
            try
            {
                Destroy(gameObject);
            }
            catch(System.NullReferenceException)
            {
                // Object is destroyed
            }
        }
    }
}
