/*
 * Serializable per-wheel record pairing a collider with its graphic and drive/steer flags;
 * lastSkidMark starts at -1.
 */
using System;
using UnityEngine;

[Serializable]
public class Wheel
{
	public WheelCollider collider;

	public Transform colliderObject;

	public Transform wheelGraphic;

	public bool driveWheel;

	public bool steerWheel;

	public int lastSkidMark;

	public WheelHit wheelHit;

	public Wheel()
	{
		lastSkidMark = -1;
	}
}
