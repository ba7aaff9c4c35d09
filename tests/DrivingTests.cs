/*
 * Drives the player's truck and the opponents through short races started by Play.Race and checks
 * the physics, effects and opponent behaviour. Each test starts a fresh race and then steps game
 * time with Play.Do commands such as wait, hold and tilt. State is read right after the step that
 * sets it, so the lengths and order of the waits matter. Private reads non-public instance fields
 * by reflection, and Speed gives the player's speed in km/h.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DrivingTests
{
	/// <summary>
	/// GetField returns null for a missing field, so a wrong field name fails here with a
	/// NullReferenceException rather than a failed assertion.
	/// </summary>
	static T Private<T>(object o, string field) => (T)o.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
	static GameObject Player => GameObject.FindWithTag("Player");
	/// <summary>
	/// Multiplying metres per second by 3.6 gives km/h, so 15 m/s reads as 54.
	/// </summary>
	static float Speed => Player.GetComponent<Rigidbody>().velocity.magnitude * 3.6f;

	[Fact]
	public void PlayerTruckDrivesItselfThenByTiltAndButtons()
	{
		Play.Race(seconds: 12);
		Vector3 start = Player.transform.position;
		Play.Do("wait 2");
		// Two seconds in, with no input at all, the truck already runs at 40 to 62 km/h and has
		// covered more than 20 units.
		Assert.InRange(Speed, 40, 62);
		Assert.True(Vector3.Distance(start, Player.transform.position) > 20);
		Play.Do("wait 5");
		Assert.False(game_manager_script.raceInit);
		var truck = Player.GetComponent<Vehicle>();
		float pitch = truck.engineIdleSrc.pitch;
		Play.Do("hold accelerate 3");
		Assert.True(Speed > 100);
		Assert.True(Private<int>(truck, "currentGear") > 0);
		// The idle engine source's pitch must change once the truck speeds up past 100 km/h and
		// leaves gear 0.
		Assert.NotEqual(pitch, truck.engineIdleSrc.pitch);
		Play.Do("hold brake 0.5");
		Assert.True(truck.brakeObject.active);
		Assert.True(truck.partL.particleEmitter.emit);
		Play.Do("wait 0.1");
		// A tenth of a second after the brake is released, the brake object is off again.
		Assert.False(truck.brakeObject.active);
		float heading = Player.transform.eulerAngles.y;
		Play.Do("tilt -0.5", "hold accelerate 1");
		Assert.True(Vehicle.steer > 0.9f);
		// Adding 360 before the modulo keeps a heading change positive across the wrap: going from
		// 350 to 20 degrees gives (20 - 350 + 360) % 360 = 30.
		Assert.InRange((Player.transform.eulerAngles.y - heading + 360) % 360, 10, 180);
		Assert.True(GameObject.FindWithTag("skidmark").GetComponent<Skidmarks>().count > 0);
		// After six seconds of braking, the gam line printed by show must read from -15 to -29.
		Assert.Matches("gam: -(1[5-9]|2[0-9])\n", Play.Do("hold brake 6", "show"));
	}

	[Fact]
	public void ShocksPlayTheirSoundsAndATruckOnItsSideIsSetBackUp()
	{
		Play.Race(seconds: 20);
		var truck = Player.GetComponent<Vehicle>();
		GameObject other = Engine.Behaviours().OfType<vehicleia>().First().gameObject;
		// Every opponent is lifted 50 units, so none touches the player and the shock effect
		// starts off.
		foreach (var ia in Engine.Behaviours().OfType<vehicleia>()) ia.transform.position += Vector3.up * 50;
		Play.Do("wait 0.02");
		Assert.False(truck.chocFX.active);
		other.GetComponent<Rigidbody>().velocity = Vector3.zero;
		// A stopped opponent placed 2 units ahead of the player hits it on the next step.
		other.transform.position = Player.transform.position + Player.transform.forward * 2;
		Play.Do("wait 0.02");
		Assert.True(truck.chocFX.active);
		Assert.True(truck.chocLow.isPlaying);
		other.transform.position += Vector3.up * 50;
		Play.Do("wait 0.04");
		Assert.False(truck.chocFX.active);
		// A roll of 120 degrees lays the truck on its side; it is still there at 4.9 s and upright
		// by 5.1 s.
		Player.transform.eulerAngles = new Vector3(0, 30, 120);
		Play.Do("wait 4.9");
		Assert.Equal(120, Player.transform.eulerAngles.z, 1);
		Play.Do("wait 0.2");
		// The +180 modulo accepts a roll near 0 on either side: 359.95 gives 179.95 and 0.05 gives
		// 180.05.
		Assert.InRange((Player.transform.eulerAngles.z + 180) % 360, 179.9f, 180.1f);
	}

	[Fact]
	public void OpponentsFollowTheWaypointsAndSwitchDetailWithDistance()
	{
		Play.Race(seconds: 45);
		// After 45 seconds every opponent has reached at least lap 2.
		Assert.All(Engine.Behaviours().OfType<vehicleia>(), v => Assert.True(v.truckClassReference.lap >= 2));
		var ia = Engine.Behaviours().OfType<vehicleia>().First();
		Camera.main.transform.position = ia.transform.position + Vector3.up * 5;
		Play.Do("wait 0.02");
		Assert.True(ia.tabHigh[0].active && !ia.tabLow[0].active);
		// The camera scripts are turned off so they cannot move the camera back before the far
		// check.
		Camera.main.GetComponent<cameraManager>().enabled = false;
		Camera.main.GetComponent<SmoothFollow>().enabled = false;
		Camera.main.transform.position = ia.transform.position + Vector3.up * 100;
		Play.Do("wait 0.02");
		Assert.True(!ia.tabHigh[0].active && ia.tabLow[0].active);
	}

	[Fact]
	public void OpponentsSteerRoundATruckAheadAndBackOffWhenBlocked()
	{
		Play.Race(seconds: 20);
		var ia = Engine.Behaviours().OfType<vehicleia>().First();
		GameObject other = Engine.Behaviours().OfType<vehicleia>().Last().gameObject;
		for (int i = 0; i < 10; i++)
		{
			// For ten steps another opponent is held 2 units to the side and 5 ahead of the first,
			// at the same velocity; this must push the first one's offset below -1.
			other.transform.position = ia.transform.TransformPoint(new Vector3(2, 0, 5));
			other.GetComponent<Rigidbody>().velocity = ia.GetComponent<Rigidbody>().velocity;
			Play.Do("wait 0.02");
		}
		Assert.True(ia.offset < -1);
		var wall = new GameObject("wall") { layer = 8 }.AddComponent<BoxCollider>();
		wall.size = new Vector3(20, 5, 1);
		// Sixty steps of 0.02 s, 1.2 s in all, hold the opponent still with a wall kept 6 units
		// ahead of it, which must set its private reverse flag.
		for (int i = 0; i < 60; i++)
		{
			ia.GetComponent<Rigidbody>().velocity = Vector3.zero;
			wall.transform.position = ia.transform.TransformPoint(new Vector3(0, 0, 6));
			Play.Do("wait 0.02");
		}
		Assert.True(Private<bool>(ia, "reverse"));
		Play.Do("wait 3.1");
		wall.gameObject.active = false;
		Play.Do("wait 3.1");
		// The reverse flag is cleared once the wall has been gone for 3.1 s.
		Assert.False(Private<bool>(ia, "reverse"));
	}
}
