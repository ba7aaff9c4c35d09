/*
 * Gathers the collider of each child, in hierarchy order, into game_manager_script.checkpoints
 * during Awake. Vehicle's lap counting treats index 0 as the start line and expects the rest in
 * index order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class feeder_checkpoint_script : MonoBehaviour
{
	public virtual void Awake()
	{
		UnityScript.Lang.Array array = new UnityScript.Lang.Array();
		{
			IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(transform);
			while (enumerator.MoveNext())
			{
				Transform child = (Transform) enumerator.Current;
				array.Push(child.collider);
			}
		}
		game_manager_script.checkpoints = (Collider[]) array.ToBuiltin(typeof(Collider));
		return;
	}

	public virtual void Main()
	{
		return;
	}
}
