/*
 * Gathers this object's child transforms, in hierarchy order, into game_manager_script.waypoints
 * during Awake. Vehicle reads that array and walks it by index, wrapping at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class WaypointCollector : MonoBehaviour
{
	public virtual void Awake()
	{
		UnityScript.Lang.Array array = new UnityScript.Lang.Array();
		{
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(transform);
			while (enumerator.MoveNext())
			{
				Transform waypoint = (Transform) enumerator.Current;
				array.Push(waypoint);
			}
		}
		game_manager_script.waypoints = (Transform[]) array.ToBuiltin(typeof(Transform));
		return;
	}

	public virtual void Main()
	{
		return;
	}
}
