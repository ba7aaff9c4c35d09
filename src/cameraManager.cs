/*
 * Switches the camera between follow mode (SmoothFollow) and cockpit mode (internalCam) so that
 * exactly one is enabled. It reacts only when gui_script.camExt differs from the last value seen.
 */
using System;
using UnityEngine;

[Serializable]
public class cameraManager : MonoBehaviour
{
	private bool externalCam = true;

	public virtual void Start()
	{
		externalCam = true;
		GetComponent<SmoothFollow>().enabled = true;
		GetComponent<internalCam>().enabled = false;
		return;
	}

	public virtual void Update()
	{
		if (externalCam != gui_script.camExt)
		{
			externalCam = gui_script.camExt;
			if (externalCam)
			{
				GetComponent<SmoothFollow>().enabled = true;
				GetComponent<internalCam>().enabled = false;
			}
			else
			{
				GetComponent<SmoothFollow>().enabled = false;
				GetComponent<internalCam>().enabled = true;
			}
		}
		return;
	}

	public virtual void Main()
	{
		return;
	}
}
