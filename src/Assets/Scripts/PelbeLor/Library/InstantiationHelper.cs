/*
 * Creates prefab instances that keep the prefab's own name and attaches them under a parent with a
 * reset local transform. The parent-taking overloads chain Instantiate into SetParent, which
 * copies the parent's layer to the new object alone or, on request, to its whole hierarchy through
 * SetLayerRecursively.
 */
using UnityEngine;

namespace PelbeLor.Library
{
	public class InstantiationHelper
	{
		public static GameObject Instantiate(GameObject prefab)
		{
			if(null == prefab) return null;
			
			GameObject instance = (GameObject)GameObject.Instantiate(prefab);							
			instance.name = prefab.name;

			return instance;
		}

		public static GameObject Instantiate(GameObject prefab, Transform parent, bool applyChildrenLayer = false)
		{
			return SetParent(Instantiate(prefab), parent, applyChildrenLayer);						
		} 

		public static T Instantiate<T>(GameObject prefab, Transform parent, bool applyChildrenLayer = false)
		{						
			return SetParent(Instantiate(prefab), parent, applyChildrenLayer).GetComponent<T>();
		}

		public static GameObject SetParent(GameObject go, Transform parent, bool applyChildrenLayer = false)
		{	
			if(null == go) return null;

			// Passing false keeps local values, so the resets below are relative to the parent; a
			// null parent places the object at the scene root.
			go.transform.SetParent(parent, false);					
			go.transform.localScale = Vector3.one;
			go.transform.localPosition = Vector3.zero;
			go.transform.localEulerAngles = Vector3.zero;

			if(null != parent)
			{
				if(applyChildrenLayer)
				{ 
					SetLayerRecursively(go, parent.gameObject.layer);
				}
				else
				{
					go.layer = parent.gameObject.layer;
				}
			}

			return go;
		}

		public static void SetLayerRecursively(GameObject go, int newLayer)
		{
			if(null == go) return;
			go.layer = newLayer;
			
			foreach(Transform t in go.transform)
			{
				if(null == t) continue;
				SetLayerRecursively(t.gameObject, newLayer);			
			}
		}
	}
}
