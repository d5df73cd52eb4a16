/*
 * When GameStatus enables damage info, spawns a damage-text prefab under the shared damage-text
 * parent, resets both scales to one and hands position and text to TextDamage.Init.
 */
using UnityEngine;

namespace Assets
{
	public class DamageInfo
	{
		public static void Add (Vector2 position, string value)
		{
			if(GameStatus.status.enableDamageInfo)
			{
                GameObject go = SC.System.CreatePrefab(SC.System.uiController.damageText);
                go.transform.SetParent(SC.System.uiController.damageTexts_Transform);
                SC.System.uiController.damageTexts_Transform.localScale = Vector3.one;
                go.transform.localScale = Vector3.one;
                go.GetComponent<TextDamage>().Init(position, value);
            }
		}
	}
}
