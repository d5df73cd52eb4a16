/*
 * Editor helper that also runs in edit mode. While newAsset is set, every frame it gives all
 * descendant TextMeshProUGUI components, inactive ones included, the new font, empty text, zero
 * character spacing and the upper-case style.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace Assets
{
    [ExecuteInEditMode]
    public class TmpChanger : MonoBehaviour
    {
        public TMP_FontAsset newAsset;

        private void Update()
        {
            if(newAsset != null)
            {
                var texts = new List<TextMeshProUGUI>(transform.GetComponentsInChildren<TextMeshProUGUI>(true));

                texts.ForEach(item =>
                {
                    item.font = newAsset;
                });

                texts.ForEach(item =>
                {
                    item.text = "";
                });
                texts.ForEach(item =>
                {
                    item.characterSpacing = 0f;
                });
                texts.ForEach(item =>
                {
                    item.fontStyle = FontStyles.UpperCase;
                });
            }
        }
    }
}
