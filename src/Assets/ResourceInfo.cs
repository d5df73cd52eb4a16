/*
 * When GameStatus enables resource info, spawns a resource-text prefab under the damage-text
 * parent and passes the value rounded to a whole number, e.g. 12.6 becomes "13", along with the
 * icon mode.
 */
using GeneralNameSpace;
using UnityEngine;

namespace Assets
{
	public class ResourceInfo
	{
		public static void Add(Vector2 position, float value, ResourceInfoMode mode)
		{
			if(GameStatus.status.enableResourcesInfo)
			{
                GameObject go = SC.System.CreatePrefab(SC.System.uiController.resourceText);
                go.transform.SetParent(SC.System.uiController.damageTexts_Transform);
                SC.System.uiController.damageTexts_Transform.localScale = Vector3.one;
                go.transform.localScale = Vector3.one;
                go.GetComponent<ResourceText>().Init(position, Mathf.Round(value).ToString(), mode);
            }
		}

    }
}
