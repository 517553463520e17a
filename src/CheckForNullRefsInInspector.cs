using System;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Editor helper that logs missing serialized references, and what points at a chosen object.
/// </summary>
[ExecuteInEditMode]
public sealed class CheckForNullRefsInInspector : MonoBehaviour
{
	[SerializeField] private GameObject _targetGameObject;

	public bool CheckForNullHudRefs()
	{
		return CheckForNullRefs<fenlarix.rip.HUD>();
	}

	public bool CheckForNullRefs()
	{
		return CheckForNullRefs<object>();
	}
	
	/// <summary>
	/// Returns false if any null was found; scans every loaded GameObject, including assets and
	/// hidden objects.
	/// </summary>
	private bool CheckForNullRefs<T>()
	{
		var allObjects = Resources.FindObjectsOfTypeAll<GameObject>();

		//note: fail flag added because we don't want to quit on the first one
		var failFlag = true;
		var numFailures = 0;

		foreach(var go in allObjects)
		{
			//go through all components on go
			var allComponents = go.GetComponents<Component>();

			foreach(var c in allComponents)
			{
				// Only fields declared on or visible to the concrete type; private fields of base
				// classes are not returned.
				var fields = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic);

				foreach(var field in fields)
				{
					// Exact type match only; with T as object, only fields declared as object
					// qualify.
					if(field.FieldType == typeof(T))
					{
						var serializableAttribute = (SerializeField)Attribute.GetCustomAttribute(field, typeof(SerializeField));
						var hideAttribute = (HideInInspector)Attribute.GetCustomAttribute(field, typeof(HideInInspector));

						//only if we don't have the hideininspector attribute 
						if(serializableAttribute != null && hideAttribute == null)
						{
							//i.e. skip if we have 'hide in editor' attribute
							var referenceValue = (T)field.GetValue(c);
							// Compares through T, so a destroyed UnityEngine.Object is not caught
							// by this check.
							if(referenceValue == null)
							{
								numFailures++;
								failFlag = false;
								Debug.Log("go " + c + " contains a " + typeof(T) + " ref in inspector and it is NULL");
							}
						}
					}
				}

				// Public fields are checked for GameObject regardless of T.
				fields = c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);

				foreach(var field in fields)
				{
					if(field.FieldType == typeof(GameObject))
					{
						var theGameObject = field.GetValue(c);
						
						// Compared as object, so a destroyed GameObject is not reported here.
						if(theGameObject == null)
						{
							numFailures++;
							failFlag = false;
							Debug.Log("go " + c + field.Name + " contains a " + typeof(T) + " ref in inspector and it is NULL");
						}
					}
				}
			}
		}

		Debug.Log("Num missing references = " + numFailures.ToString("000"));

		return failFlag;
	}

	/// <summary>
	/// Logs every serialized or public field elsewhere that holds any component under the target,
	/// or its GameObject.
	/// </summary>
	public void CheckForNullRefsToGameObject()
	{
		var allObjects = Resources.FindObjectsOfTypeAll<GameObject>();

		//get all components in the gameobject's children - i.e., all the links that are going to exist (from our perpsective).
		//e.g., this is a ui render cam, so the components to look for are transforms and cameras.
		var components = _targetGameObject.GetComponentsInChildren<Component>();

		foreach(var currentTargetComp in components)
		{
			//now go through all the components on all the objects, searching for links.
			foreach(var theGo in allObjects)
			{
				// References from the target's own components are skipped; those on its children
				// are still scanned.
				if(theGo == _targetGameObject)
				{
					//skip the target go
					continue;
				}

				var allComponents = theGo.GetComponents<Component>();

				foreach(var curCompOnGameObject in allComponents)
				{
					var fields = curCompOnGameObject.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance);

					foreach(var field in fields)
					{
						var serializableAttribute = (SerializeField)Attribute.GetCustomAttribute(field, typeof(SerializeField));
						var hideAttribute = (HideInInspector)Attribute.GetCustomAttribute(field, typeof(HideInInspector));

						if(serializableAttribute != null && hideAttribute == null)
						{
							//the fieldValue is equal to the currentTargetComp - it is holding a ref to it
							if(currentTargetComp.Equals(field.GetValue(curCompOnGameObject)))
							{
								Debug.Log(theGo.name + " contains a reference to " + currentTargetComp + " in " + _targetGameObject.name);
							}

							//alternatively, it is referencing the game object not the component (gameobject has been serialized not transform etc)
							else if(currentTargetComp.gameObject.Equals(field.GetValue(curCompOnGameObject)))
							{
								Debug.Log(theGo.name + " contains a reference to " + currentTargetComp.gameObject.name + " in " + _targetGameObject.name);
							}
						}
					}

					//also check the public values
					fields = curCompOnGameObject.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);

					foreach(var field in fields)
					{
						//the fieldValue is equal to the targetComponent - it is holding a ref to it
						if(currentTargetComp.Equals(field.GetValue(curCompOnGameObject)))
						{
							Debug.Log(theGo.name + " contains a reference to " + currentTargetComp.gameObject.name + ":" + currentTargetComp.GetType() + " in " + _targetGameObject.name);
						}

						//alternatively, it is referencing the game object not the component (gameobject has been serialized not transform etc)
						else if(currentTargetComp.gameObject.Equals(field.GetValue(curCompOnGameObject)))
						{
							Debug.Log(theGo.name + " contains a reference to " + currentTargetComp.gameObject.name + " in " + _targetGameObject.name);
						}
					}
				}
			}
		}
	}
}
