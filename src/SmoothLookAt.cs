/*
 * Turns this object to face target plus ypos, either eased by Slerp or snapped at once.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Camera-Control/Smooth Look At")]
public class SmoothLookAt : MonoBehaviour
{
	public Transform target;

	public float damping;

	public bool smooth;

	public Vector3 ypos;

	public SmoothLookAt()
	{
		damping = 6f;
		smooth = true;
	}

	public virtual void LateUpdate()
	{
		if (target)
		{
			if (smooth)
			{
				Quaternion quaternion = Quaternion.LookRotation(target.position + ypos - transform.position);
				transform.rotation = Quaternion.Slerp(transform.rotation, quaternion, Time.deltaTime * damping);
			}
			else
			{
				transform.LookAt(target.position + ypos);
			}
		}
	}

	/// <summary>
	/// A rigidbody's rotation is frozen so physics doesn't fight the look-at rotation.
	/// </summary>
	public virtual void Start()
	{
		if (rigidbody)
		{
			rigidbody.freezeRotation = true;
		}
	}
}
