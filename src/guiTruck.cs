/*
 * Tilts this object around Z to follow the device's accelerometer. Readings within ±0.05 count as
 * level, and the rest are clamped to ±0.4 and scaled: y = 0.2 gives −2°.
 */
using System;
using UnityEngine;

[Serializable]
public class guiTruck : MonoBehaviour
{
	private float steer;

	private float smoothsteer;

	private float smoothTime = 4;

	private float yVelocity;

	public virtual void Update()
	{
		float y = Input.acceleration.y;
		if (y < -0.05f || y > 0.05f)
		{
			steer = -Mathf.Clamp(y, -0.4f, 0.4f) * 10;
		}
		else
		{
			steer = 0;
		}
		// The smooth time is 4 × deltaTime, so it depends on the frame rate.
		smoothsteer = Mathf.SmoothDamp(smoothsteer, steer, ref yVelocity, smoothTime * Time.deltaTime);
		Vector3 eulerAngles = transform.eulerAngles;
		eulerAngles.z = smoothsteer;
		transform.eulerAngles = eulerAngles;
		return;
	}

	public virtual void Main()
	{
		return;
	}
}
