/*
 * Plays the "steer" clip by hand each unpaused frame, mapping Vehicle.steer from -1..1 onto
 * normalized time 0.05..0.95, so a steer of 0 gives 0.5.
 */
using System;
using UnityEngine;

[Serializable]
public class SteeringWheelAnimator : MonoBehaviour
{
	private AnimationState animVolant;

	public virtual void Start()
	{
		animVolant = animation["steer"];
		// Speed 0 keeps the clip from advancing by itself, so normalizedTime set in Update decides
		// the pose.
		animVolant.speed = 0.0f;
		return;
	}

	public virtual void Update()
	{
		if (!game_manager_script.pause_bool)
		{
			animVolant.normalizedTime = Mathf.Clamp((Vehicle.steer + 1) / 2, 0.05f, 0.95f);
		}
		return;
	}

	public virtual void Main()
	{
		return;
	}
}
