/*
 * Camera rig that follows the object tagged "Player" from behind, damping its yaw and height
 * separately, then rolls the view with steering and widens the field of view with forward speed.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Camera-Control/Smooth Follow")]
public class SmoothFollow : MonoBehaviour
{
	public Transform target;

	public float distance;

	public float height;

	public float heightDamping;

	public float rotationDamping;

	public Vector3 ypos;

	public SmoothFollow()
	{
		distance = 10f;
		height = 5f;
		heightDamping = 2f;
		rotationDamping = 3f;
	}

	public virtual void Start()
	{
		target = GameObject.FindWithTag("Player").GetComponent<Transform>();
	}

	/// <summary>
	/// Yaw and height each close a fraction damping*deltaTime of the gap per frame; with
	/// rotationDamping 3 at 60 fps that is 5%. The camera sits distance units back along the damped
	/// yaw, with its height overridden.
	/// </summary>
	public virtual void LateUpdate()
	{
		if (!target)
		{
			return;
		}
		float wantedRotationAngle = target.eulerAngles.y;
		float wantedHeight = target.position.y + height;
		float currentRotationAngle = transform.eulerAngles.y;
		float currentHeight = transform.position.y;
		currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, wantedRotationAngle, rotationDamping * Time.deltaTime);
		currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
		Quaternion currentRotation = Quaternion.Euler(0f, currentRotationAngle, 0f);
		transform.position = target.position;
		transform.position -= currentRotation * Vector3.forward * distance;
		Vector3 position = transform.position;
		position.y = currentHeight;
		transform.position = position;
		transform.LookAt(target.position + ypos);
		transform.Rotate(0f, 0f, -InputManagerIphone.camSteer * 10f);
		// Mathf.Lerp clamps forward local speed/25 to 0..1: speed 0 gives 53°, speed 25 or more
		// gives 70°, and reversing stays at 53°.
		transform.camera.fieldOfView = Mathf.Lerp(53, 70, target.InverseTransformDirection(target.rigidbody.velocity).z / 25f);
	}
}
