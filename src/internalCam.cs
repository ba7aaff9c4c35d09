/*
 * Each frame, places this camera at relativePosition in the Player-tagged object's local space and
 * copies its rotation. It then widens the view with forward speed and tilts it by the Vehicle
 * throttle and steer values.
 */
using UnityEngine;

[System.Serializable]
public class internalCam : MonoBehaviour {

	public Vector3 relativePosition;
	private Transform parentObj;

	
	public void Start ()
	{
		parentObj = GameObject.FindWithTag("Player").GetComponent<Transform>();
	}

	
	public void Update () 
	{
		transform.position = parentObj.TransformPoint(relativePosition);
		transform.eulerAngles = parentObj.eulerAngles;
		
		// Forward speed from 0 to 25 maps the field of view from 53 to 70, so 12.5 gives 61.5.
		// Lerp clamps, so reversing stays at 53 and faster driving stays at 70.
		transform.camera.fieldOfView = Mathf.Lerp(53,70,parentObj.InverseTransformDirection(parentObj.rigidbody.velocity).z/25);
		
		transform.Rotate(-Vehicle.throttle*4f,Vehicle.steer*4,-(Vehicle.steer*4f));
	}
}
