/*
 * Simulates a four-wheeled truck with wheel colliders and drives it either from player input or
 * from a waypoint-following autopilot. Start builds the wheels, then Update reads input, computes
 * speed in km/h and feeds it to steering, gears, sound, throttle and wheel graphics in that order.
 * FixedUpdate adds anti-roll and drag forces. Trigger hits against the shared checkpoint list
 * count laps, while the race and lap timers and the nearest waypoint are written into
 * truckClassReference. The static throttle and steer values are shared with other scripts, such as
 * the steering wheel animation.
 */
using System;
using UnityEngine;

[Serializable]
public class Vehicle : MonoBehaviour
{
	/// <summary>
	/// Waypoints, in child order, taken from game_manager_script in Awake; getNearest and moveTar1
	/// index into it with wraparound.
	/// </summary>
	public Transform[] array3dp;

	private int array3Length;

	public truckClass truckClassReference;

	private int nearestID;

	private GameObject go;

	private game_manager_script scpt;

	private bool firstTime = true;

	/// <summary>
	/// Index of the next checkpoint expected. It starts at the checkpoint count so that the first
	/// crossing of checkpoint 0 is accepted.
	/// </summary>
	private int check;

	public float suspensionRange = 0.1f;

	public float suspensionDamper = 50;

	public float suspensionSpringFront = 18500;

	public float suspensionSpringRear = 9000;

	public Transform centerOfMassObj;

	/// <summary>
	/// Static, so every Vehicle instance and any reader share one throttle and one steer value;
	/// -1..1, where negative throttle brakes or reverses.
	/// </summary>
	public static float throttle = 0.0f;

	public static float steer = 0.0f;

	public float steeringreduction;

	private bool handbrake;

	private float characterPos;

	private bool brake;

	public GameObject brakeObject;

	/// <summary>
	/// Gear ratios: engine RPM is the rear wheel RPM times the current entry.
	/// </summary>
	public float[] gearArray;

	private int currentGear;

	public float downgradeGearLimit = 0.0f;

	public float upgradeGearLimit = 0.0f;

	public float Bikepower = 100;

	private float backWheelRPM;

	private float minSpeed;

	public float maxEngineRPM = 10000;

	public float maxSpeed = 160.0f;

	private float engineRPM;

	private float clutchedEngineRPM;

	private float currentEnginePower;

	private float currentSpeed;

	public Transform[] frontWheels;

	public Transform[] rearWheels;

	private Wheel[] wheels;

	private WheelFrictionCurve wfc;

	private WheelFrictionCurve wfcS;

	private Transform transfFR;

	private Transform transfFL;

	private Transform transfBR;

	private Transform transfBL;

	private WheelCollider collidFR;

	private WheelCollider collidFL;

	private WheelCollider collidBR;

	private WheelCollider collidBL;

	public GameObject partL;

	private ParticleEmitter partLEmitter;

	public GameObject partR;

	private ParticleEmitter partREmitter;

	private Skidmarks skidmarks;

	private float resetTimer;

	private bool canSteer;

	private bool canDrive;

	private float generalVolume;

	private float fxVolume;

	public AudioSource engineIdleSrc;

	public AudioSource engineLowOnSrc;

	public AudioSource engineHighOnSrc;

	public AudioSource engineLowOffSrc;

	public AudioSource chocLow;

	public AudioSource chocHigh;

	public GameObject chocFX;

	/// <summary>
	/// True during the pre-race phase, when the autopilot drives with maxSpeed capped at 60.
	/// </summary>
	private bool initRaceTruck = true;

	private Transform tarjette;

	private Transform tarjette2;

	private GameObject tarjetteGO;

	private GameObject tarjette2GO;

	private float timer;

	private float initTime;

	private float lapTimer;

	private float initLapTime;

	private int lapNum;

	private bool endRace;

	public GameObject bodyObj;

	public GameObject cockpitObj;

	private bool externalCam = true;

	public virtual void Awake()
	{
		// Requires WaypointCollector to have filled game_manager_script.waypoints already,
		// otherwise Length cannot be read.
		array3dp = game_manager_script.waypoints;
		array3Length = array3dp.Length;
		brakeObject.active = false;
		cockpitObj.SetActiveRecursively(false);
		externalCam = true;
		return;
	}

	public virtual void Start()
	{
		// Wheel colliders must exist before InitalizeGearBox and InitializeWheelVars, which read
		// wheels[1] to wheels[3].
		SetupWheelColliders();
		SetupCenterOfMass();
		InitalizeGearBox();
		InitparticlesBrake();
		SetupCenterOfMass();
		// Two empty objects act as the autopilot's near and far steering targets, moved by
		// moveTar1.
		tarjetteGO = new GameObject();
		tarjette2GO = new GameObject();
		tarjette = tarjetteGO.transform;
		tarjette2 = tarjette2GO.transform;
		go = GameObject.Find("game_manager");
		scpt = go.GetComponent<game_manager_script>();
		check = game_manager_script.checkpoints.Length;
		skidmarks = GameObject.FindWithTag("skidmark").GetComponent<Skidmarks>();
		fxVolume = scene_manager_script.volumeFx;
		// generalVolume starts at 0 and initSound ramps it up, so every engine and crash sound
		// fades in.
		generalVolume = 0;
		initPush();
		initSound();
		chocFX.active = false;
		InitializeWheelVars();
		return;
	}

	public virtual void initPush()
	{
		rigidbody.AddRelativeForce(Vector3.forward * 2000000);
		return;
	}

	public virtual void initSound()
	{
		if (generalVolume < scene_manager_script.volumeGeneral)
		{
			// Adds 0.01 every 0.01 s through Invoke until the scene volume is reached; a target of
			// 1 takes about 100 steps, roughly one second.
			generalVolume += 0.01f;
			Invoke("initSound", 0.01f);
		}
		return;
	}

	public virtual void Update()
	{
		if (initRaceTruck)
		{
			GetAutomaticInput();
			maxSpeed = 60;
			// The race start is signalled when raceInit turns false. From then on the speed cap is
			// lifted and the total and lap timers start, both here and in the game manager.
			if (!game_manager_script.raceInit)
			{
				maxSpeed = 160;
				initRaceTruck = false;
				startTimer();
				scpt.startTimer();
				scpt.stopLapTimer();
				scpt.startLapTimer();
				stopLapTimer();
				startLapTimer();
			}
		}
		else
		{
			// After the finish the autopilot takes over at 60 km/h, so the truck keeps driving on
			// its own.
			if (endRace)
			{
				GetAutomaticInput();
				maxSpeed = 60;
			}
			else
			{
				GetInput();
			}
		}
		// Forward component of velocity in local space, converted from m/s to km/h (×3.6);
		// negative when reversing. It must be computed before the steering, gear and throttle
		// steps, which read it.
		currentSpeed = transform.InverseTransformDirection(rigidbody.velocity).z * 3.6f;
		Check_If_Car_Is_Flipped();
		ApplySteering();
		SoundManager();
		UpdateGears();
		scpt.vitesse = Mathf.FloorToInt(currentSpeed);
		getNearest();
		ApplyThrottle();
		UpdateWheelGraphics();
		// The first pass through checkpoints[0] counts lap 1, so finishing lapMax laps leaves
		// lapNum at lapMax + 1. Game mode 1 never ends the race here.
		// The place and score are taken once, at the finish.
		if (lapNum == game_manager_script.lapMax + 1 && scene_manager_script.gameMode != 1 && initTime != 0)
		{
			endRace = true;
			initTime = 0;
			scene_manager_script.score = timer;
			scene_manager_script.pos = truckClassReference.rank;
		}
		// initTime is 0 until startTimer runs and is set back to 0 at the finish, which freezes
		// timer at the final race time.
		if (initTime != 0)
		{
			timer = Time.time - initTime;
			truckClassReference.totalTime = timer;
		}
		if (initLapTime != 0)
		{
			lapTimer = Time.time - initLapTime;
		}
		// Swaps cockpit and body meshes only when the GUI camera flag changes, not on every frame.
		if (externalCam != gui_script.camExt)
		{
			externalCam = gui_script.camExt;
			if (externalCam)
			{
				camOut();
			}
			else
			{
				camIn();
			}
		}
	}

	public virtual void FixedUpdate()
	{
		ApplyStabilizator();
		return;
	}

	public virtual void camIn()
	{
		cockpitObj.SetActiveRecursively(true);
		bodyObj.SetActiveRecursively(false);
		return;
	}

	public virtual void camOut()
	{
		cockpitObj.SetActiveRecursively(false);
		bodyObj.SetActiveRecursively(true);
		return;
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		// check starts at the checkpoint count, so the first crossing of checkpoint 0 counts. After
		// that, a lap counts only once the other checkpoints were hit in index order.
		if (other == game_manager_script.checkpoints[0] && check == game_manager_script.checkpoints.Length)
		{
			if (firstTime)
			{
				firstTime = false;
			}
			else
			{
				// The first crossing does not restart the lap timers, because Update already
				// started them at the race start.
				scpt.stopLapTimer();
				scpt.startLapTimer();
				stopLapTimer();
				startLapTimer();
			}
			// With 4 checkpoints, check becomes 1 here; hitting checkpoints 1, 2 and 3 in turn
			// raises it to 4, which equals the count and allows the next lap. A checkpoint hit out
			// of order is ignored.
			check = 1;
			game_manager_script.lapNum = game_manager_script.lapNum + 1;
			lapNum = lapNum + 1;
			truckClassReference.lap = truckClassReference.lap + 1;
		}
		else
		{
			if (other == game_manager_script.checkpoints[check % game_manager_script.checkpoints.Length])
			{
				check = check + 1;
			}
		}
		return;
	}

	public virtual void OnCollisionEnter(Collision col)
	{
		// Only collisions with layer-8 objects spark and play impact sounds.
		if (col.gameObject.layer == 8)
		{
			chocFX.transform.position = col.contacts[0].point;
			chocFX.active = true;
			// Above 25 both sounds play. Volume grows with impact speed: at 30, chocHigh gets 0.21
			// and chocLow 0.3, each times fxVolume × generalVolume.
			if (col.relativeVelocity.magnitude > 25)
			{
				chocHigh.volume = fxVolume * generalVolume * col.relativeVelocity.magnitude * 0.007f;
				chocHigh.Play();
			}
			if (col.relativeVelocity.magnitude > 8)
			{
				chocLow.volume = fxVolume * generalVolume * col.relativeVelocity.magnitude * 0.01f;
				chocLow.Play();
			}
		}
		return;
	}

	public virtual void OnCollisionExit(Collision col)
	{
		chocFX.active = false;
		return;
	}

	public virtual void InitalizeGearBox()
	{
		// Gives speed in km/h at 1000 engine RPM in first gear: 1000/gear0 is the wheel RPM, and
		// circumference × RPM × 0.06 turns metres per minute into km/h.
		minSpeed = 2 * Mathf.PI * wheels[1].collider.radius * (1000 / gearArray[0]) * 0.06f;
		return;
	}

	public virtual void InitparticlesBrake()
	{
		partLEmitter = partL.particleEmitter;
		partREmitter = partR.particleEmitter;
		return;
	}

	/// <summary>
	/// Fills wheels with every front wheel first and then every rear wheel. The array must already
	/// be sized by Main, and indices 0–1 and 2–3 are later read as the first two front and rear
	/// wheels.
	/// </summary>
	public virtual void SetupWheelColliders()
	{
		SetupWheelFrictionCurve();
		int wheelIndex = 0;
		int frontIndex = 0;
		Transform[] front = frontWheels;
		int frontCount = front.Length;
		while (frontIndex < frontCount)
		{
			wheels[wheelIndex] = SetupWheel(front[frontIndex], true);
			frontIndex = frontIndex + 1;
			wheelIndex = wheelIndex + 1;
		}
		int rearIndex = 0;
		Transform[] rear = rearWheels;
		int rearCount = rear.Length;
		while (rearIndex < rearCount)
		{
			wheels[wheelIndex] = SetupWheel(rear[rearIndex], false);
			rearIndex = rearIndex + 1;
			wheelIndex = wheelIndex + 1;
		}
		return;
	}

	public virtual void SetupWheelFrictionCurve()
	{
		// wfc is the forward curve and wfcS the sideways one. Being structs, they are copied into
		// each collider, so later changes to one wheel's friction leave the others alone.
		wfc = default(WheelFrictionCurve);
		wfc.extremumSlip = 0.5f;
		wfc.extremumValue = 150;
		wfc.asymptoteSlip = 1;
		wfc.asymptoteValue = 70;
		wfc.stiffness = 7;
		wfcS = default(WheelFrictionCurve);
		wfcS.extremumSlip = 3;
		wfcS.extremumValue = 160;
		wfcS.asymptoteSlip = 8;
		wfcS.asymptoteValue = 70;
		wfcS.stiffness = 7;
		return;
	}

	public virtual Wheel SetupWheel(Transform wheelTransform, bool isFrontWheel)
	{
		GameObject wheelObject = new GameObject(wheelTransform.name + " Collider");
		// Each collider gets its own child object on layer 11, at the wheel graphic's position and
		// rotation.
		wheelObject.layer = 11;
		wheelObject.transform.position = wheelTransform.position;
		wheelObject.transform.parent = transform;
		wheelObject.transform.rotation = wheelTransform.rotation;
		WheelCollider wheelCollider = wheelObject.AddComponent(typeof(WheelCollider)) as WheelCollider;
		wheelCollider.suspensionDistance = suspensionRange;
		// JointSpring is a struct: the copy is edited and then written back, otherwise the
		// collider would keep its old spring.
		JointSpring suspensionSpring = wheelCollider.suspensionSpring;
		if (isFrontWheel)
		{
			suspensionSpring.spring = suspensionSpringFront;
		}
		else
		{
			suspensionSpring.spring = suspensionSpringRear;
		}
		suspensionSpring.damper = suspensionDamper;
		wheelCollider.suspensionSpring = suspensionSpring;
		Wheel wheel = new Wheel();
		wheel.collider = wheelCollider;
		wheel.colliderObject = wheelCollider.transform;
		wheelCollider.forwardFriction = wfc;
		wheelCollider.sidewaysFriction = wfcS;
		wheel.wheelGraphic = wheelTransform;
		wheel.wheelHit = default(WheelHit);
		// Radius is half the rendered height of the wheel graphic, so the mesh size sets the
		// collider size.
		wheel.collider.radius = wheel.wheelGraphic.renderer.bounds.size.y / 2;
		if (isFrontWheel)
		{
			wheel.steerWheel = true;
			// Front wheels get an extra parent, the steer column, so UpdateWheelGraphics can turn
			// the column around Y while the graphic spins around X by itself.
			wheelObject = new GameObject(wheelTransform.name + " Steer Column");
			wheelObject.transform.position = wheelTransform.position;
			wheelObject.transform.rotation = wheelTransform.rotation;
			wheelObject.transform.parent = transform;
			wheelTransform.parent = wheelObject.transform;
		}
		else
		{
			wheel.driveWheel = true;
		}
		return wheel;
	}

	public virtual void SetupCenterOfMass()
	{
		rigidbody.centerOfMass = centerOfMassObj.localPosition;
		return;
	}

	public virtual void InitializeWheelVars()
	{
		// Relies on the fill order of SetupWheelColliders: 0 and 1 are the first two front wheels,
		// 2 and 3 the first two rear wheels.
		transfFR = wheels[1].collider.transform;
		transfFL = wheels[0].collider.transform;
		transfBR = wheels[3].collider.transform;
		transfBL = wheels[2].collider.transform;
		collidFR = wheels[1].collider;
		collidFL = wheels[0].collider;
		collidBR = wheels[3].collider;
		collidBL = wheels[2].collider;
		return;
	}

	public virtual void GetInput()
	{
		throttle = InputManagerIphone.throttle;
		steer = InputManagerIphone.steer;
		return;
	}

	public virtual void GetAutomaticInput()
	{
		float smoothTime = 0.02f;
		float steerVelocity = 0.0f;
		moveTar1();
		// Both targets' local positions are added, so the steering aim blends the near and far
		// waypoints. For example, a summed x of 4 becomes steer 0.5 after dividing by 8.
		Vector3 target = transform.InverseTransformPoint(tarjetteGO.transform.position) + transform.InverseTransformPoint(tarjette2GO.transform.position);
		// steerVelocity is a fresh local each call, so the damping restarts every frame rather
		// than carrying momentum.
		steer = Mathf.SmoothDamp(steer, Mathf.Clamp(target.x / 8, -1.0f, 1.0f), ref steerVelocity, smoothTime);
		return;
	}

	public virtual void Check_If_Car_Is_Flipped()
	{
		// A roll between 80° and 280° counts as upside down or on its side. It must last more than
		// 5 continuous seconds before the truck is reset.
		if (transform.localEulerAngles.z > 80 && transform.localEulerAngles.z < 280)
		{
			resetTimer = resetTimer + Time.deltaTime;
		}
		else
		{
			resetTimer = 0;
		}
		if (resetTimer > 5.0f)
		{
			FlipCar();
		}
		return;
	}

	public virtual void FlipCar()
	{
		// LookRotation with the default world up keeps the heading but clears roll and pitch, and
		// the 0.5 lift keeps the wheels clear of the ground.
		transform.rotation = Quaternion.LookRotation(transform.forward);
		transform.position = transform.position + (Vector3.up * 0.5f);
		rigidbody.velocity = Vector3.zero;
		rigidbody.angularVelocity = Vector3.zero;
		resetTimer = 0;
		currentEnginePower = 0;
		return;
	}

	public virtual void UpdateWheelGraphics()
	{
		// Starts at -1 and is raised at the top of each pass, so it always equals i; 2 and 3 are
		// rear wheels whose skid points are moved 0.2 outward to either side.
		int wheelNumber = -1;
		float sidewaysSlip = default(float);
		float forwardSlip = default(float);
		float slipLimit = default(float);
		float skidWidth = default(float);
		Vector3 vector = default(Vector3);
		int i = 0;
		Wheel[] wheelArray = wheels;
		int count = wheelArray.Length;
		while (i < count)
		{
			wheelNumber = wheelNumber + 1;
			WheelCollider wheelCollider = wheelArray[i].collider;
			WheelHit wheelHit = wheelArray[i].wheelHit;
			if (wheelCollider.GetGroundHit(out wheelHit))
			{
				// The graphic sits 0.5 above the contact point, horizontally at the collider's
				// position.
				wheelArray[i].wheelGraphic.position = new Vector3(wheelArray[i].colliderObject.position.x, wheelHit.point.y + 0.5f, wheelArray[i].colliderObject.position.z);
				// Ground whose material has dynamic friction exactly 0.25 gives stiffer tyres (9
				// and 11); any other ground gives 5 and 7. The curves are structs, so each is
				// copied, edited and reassigned.
				if (wheelHit.collider.material.dynamicFriction == 0.25f)
				{
					WheelFrictionCurve forwardFriction = wheelCollider.forwardFriction;
					forwardFriction.stiffness = 9;
					wheelCollider.forwardFriction = forwardFriction;
					WheelFrictionCurve sidewaysFriction = wheelCollider.sidewaysFriction;
					sidewaysFriction.stiffness = 11;
					wheelCollider.sidewaysFriction = sidewaysFriction;
				}
				else
				{
					WheelFrictionCurve forwardFriction2 = wheelCollider.forwardFriction;
					forwardFriction2.stiffness = 5;
					wheelCollider.forwardFriction = forwardFriction2;
					WheelFrictionCurve sidewaysFriction2 = wheelCollider.sidewaysFriction;
					sidewaysFriction2.stiffness = 7;
					wheelCollider.sidewaysFriction = sidewaysFriction2;
				}
				sidewaysSlip = Mathf.Abs(wheelHit.sidewaysSlip);
				forwardSlip = Mathf.Abs(wheelHit.forwardSlip);
				slipLimit = 6;
				skidWidth = 0.5f;
				vector = new Vector3(0, 0.1f, 0);
				if (wheelNumber == 2)
				{
					vector = new Vector3(0.2f, 0.13f, 0);
				}
				if (wheelNumber == 3)
				{
					vector = new Vector3(-0.2f, 0.13f, 0);
				}
				if (wheelArray[i].steerWheel)
				{
					// Steering wheels need more slip before they mark (9 instead of 6) and leave a
					// thinner mark.
					slipLimit = 9;
					skidWidth = 0.3f;
				}
				if (sidewaysSlip > slipLimit && skidmarks != null)
				{
					// Mark strength is the slip beyond the limit, doubled: a sideways slip of 8 on
					// a rear wheel gives (8 − 6) × 2 = 4. The point is moved ahead by one frame of
					// velocity.
					wheelArray[i].lastSkidMark = skidmarks.AddSkidMark(transform.TransformPoint(transform.InverseTransformPoint(wheelHit.point) + vector) + rigidbody.velocity * Time.deltaTime, -wheelHit.normal, (sidewaysSlip - slipLimit) * 2, wheelArray[i].lastSkidMark, skidWidth);
				}
				else if (forwardSlip > slipLimit && skidmarks != null)
				{
					wheelArray[i].lastSkidMark = skidmarks.AddSkidMark(transform.TransformPoint(transform.InverseTransformPoint(wheelHit.point) + vector) + rigidbody.velocity * Time.deltaTime, -wheelHit.normal, (forwardSlip - slipLimit) * 2, wheelArray[i].lastSkidMark, skidWidth);
				}
				else
				{
					// -1 ends the current skid strip, so the next mark starts a new one instead of
					// joining the old one.
					wheelArray[i].lastSkidMark = -1;
				}
			}
			else
			{
				wheelArray[i].wheelGraphic.position = wheelCollider.transform.position + new Vector3(0, -suspensionRange, 0);
			}
			if (wheelArray[i].steerWheel)
			{
				vector = wheelArray[i].wheelGraphic.parent.localEulerAngles;
				// Same speed-reduced angle as ApplySteering. With steeringreduction 40 at 80 km/h,
				// full steer gives 45 / (1 + 2) = 15°.
				vector.y = steer * (45 / (1 + Mathf.Abs(currentSpeed) / steeringreduction));
				wheelArray[i].wheelGraphic.parent.localEulerAngles = vector;
			}
			// rpm × 6 is degrees per second (360 / 60), scaled by the frame time.
			wheelArray[i].wheelGraphic.Rotate(wheelCollider.rpm * 6 * Time.deltaTime, 0, 0);
			i = i + 1;
		}
		return;
	}

	public virtual void UpdateGears()
	{
		// Engine RPM follows only the first rear wheel's collider.
		Wheel wheel = wheels[2];
		backWheelRPM = wheel.collider.rpm;
		engineRPM = backWheelRPM * gearArray[currentGear];
		// Power falls with speed: at 80 km/h it is half of Bikepower, so 100 becomes 50.
		currentEnginePower = Bikepower / (1 + currentSpeed / 80);
		// Shifts at most one gear per frame and never below 0 or past the last ratio.
		if (engineRPM < downgradeGearLimit && currentGear != 0)
		{
			currentGear = currentGear - 1;
		}
		else
		{
			if (engineRPM > upgradeGearLimit && currentGear != (gearArray.Length - 1))
			{
				currentGear = currentGear + 1;
			}
		}
		return;
	}

	public virtual void CalculateState()
	{
		canDrive = false;
		canSteer = false;
		int i = 0;
		Wheel[] wheelArray = wheels;
		int count = wheelArray.Length;
		while (i < count)
		{
			if (wheelArray[i].collider.isGrounded)
			{
				if (wheelArray[i].steerWheel)
				{
					canSteer = true;
				}
				if (wheelArray[i].driveWheel)
				{
					canDrive = true;
				}
			}
			i = i + 1;
		}
		return;
	}

	public virtual void ApplyThrottle()
	{
		float brakeTorque = 0;
		float motorTorque = 0;
		// Negative throttle while moving forward is braking: throttle -0.5 gives brake torque 150
		// on every wheel, and sparks appear above 70 km/h.
		if (Mathf.Sign(throttle) < 0 && currentSpeed > 0)
		{
			if (!brake)
			{
				brakeObject.active = true;
				brake = true;
			}
			brakeTorque = -throttle * 300;
			if (currentSpeed > 70)
			{
				partLEmitter.emit = true;
				partREmitter.emit = true;
			}
			else
			{
				partLEmitter.emit = false;
				partREmitter.emit = false;
			}
		}
		else
		{
			partLEmitter.emit = false;
			partREmitter.emit = false;
			if (brake)
			{
				brakeObject.active = false;
				brake = false;
			}
		}
		if (Mathf.Sign(throttle) > 0 && currentSpeed < maxSpeed)
		{
			motorTorque = throttle * currentEnginePower;
		}
		else
		{
			// Reverse drive only works between 0 and -20 km/h, so the truck cannot reverse faster
			// than 20 km/h.
			if (Mathf.Sign(throttle) < 0 && currentSpeed < 0 && currentSpeed > -20)
			{
				motorTorque = throttle * currentEnginePower;
			}
		}
		int i = 0;
		Wheel[] wheelArray = wheels;
		int count = wheelArray.Length;
		while (i < count)
		{
			Wheel wheel = wheelArray[i];
			WheelCollider wheelCollider = wheel.collider;
			if (wheel.driveWheel)
			{
				// Motor torque goes only to drive wheels, while brake torque, including the 0 that
				// releases it, goes to all wheels.
				wheelCollider.motorTorque = motorTorque;
			}
			wheelCollider.brakeTorque = brakeTorque;
			i = i + 1;
		}
		return;
	}

	public virtual void ApplyStabilizator()
	{
		WheelHit wheelHit = default(WheelHit);
		// Travel defaults to 1 for a wheel off the ground, so an airborne wheel counts as fully
		// extended in the roll terms.
		float travelFL = 1f;
		float travelFR = 1f;
		float travelBL = 1f;
		float travelBR = 1f;
		float antiRoll = 150000;
		// Drag against velocity, 500 per m/s, is added at each grounded wheel except on ground
		// whose dynamic friction is 0.25.
		Vector3 drag = -rigidbody.velocity * 500;
		bool groundedFL = collidFL.GetGroundHit(out wheelHit);
		if (groundedFL)
		{
			travelFL = (-transfFL.InverseTransformPoint(wheelHit.point).y - 0.5f) * 4;
			if (wheelHit.collider.material.dynamicFriction != 0.25f)
			{
				rigidbody.AddForceAtPosition(drag, transfFL.position);
			}
		}
		bool groundedFR = collidFR.GetGroundHit(out wheelHit);
		if (groundedFR)
		{
			travelFR = (-transfFR.InverseTransformPoint(wheelHit.point).y - 0.5f) * 4;
			if (wheelHit.collider.material.dynamicFriction != 0.25f)
			{
				rigidbody.AddForceAtPosition(drag, transfFR.position);
			}
		}
		bool groundedBL = collidBL.GetGroundHit(out wheelHit);
		if (groundedBL)
		{
			travelBL = (-transfBL.InverseTransformPoint(wheelHit.point).y - 0.5f) * 4;
			if (wheelHit.collider.material.dynamicFriction != 0.25f)
			{
				rigidbody.AddForceAtPosition(drag, transfBL.position);
			}
		}
		bool groundedBR = collidBR.GetGroundHit(out wheelHit);
		if (groundedBR)
		{
			travelBR = (-transfBR.InverseTransformPoint(wheelHit.point).y - 0.5f) * 4;
			if (wheelHit.collider.material.dynamicFriction != 0.25f)
			{
				rigidbody.AddForceAtPosition(drag, transfBR.position);
			}
		}
		// Different travel within a pair pushes the two sides in opposite directions. For example,
		// FL 0.4 and FR 0.8 give rollFront = -60000, so FL gets +60000 along up and FR -60000,
		// before the quarter-weight pitch terms.
		float rollFront = (travelFL - travelFR) * antiRoll;
		float rollRear = (travelBL - travelBR) * antiRoll;
		float pitchLeft = (travelFL - travelBL) * antiRoll * 0.25f;
		float pitchRight = (travelFR - travelBR) * antiRoll * 0.25f;
		if (groundedFL)
		{
			rigidbody.AddForceAtPosition(transfFL.up * -(rollFront - pitchLeft), transfFL.position);
		}
		if (groundedFR)
		{
			rigidbody.AddForceAtPosition(transfFR.up * (rollFront + pitchRight), transfFR.position);
		}
		if (groundedBL)
		{
			rigidbody.AddForceAtPosition(transfBL.up * -(rollRear - pitchLeft), transfBL.position);
		}
		if (groundedBR)
		{
			rigidbody.AddForceAtPosition(transfBR.up * (rollRear + pitchRight), transfBR.position);
		}
		return;
	}

	public virtual void ApplySteering()
	{
		// Full lock is 45°, reduced as speed rises; steeringreduction is the speed at which the
		// angle is halved.
		wheels[0].collider.steerAngle = 45 / (1 + Mathf.Abs(currentSpeed) / steeringreduction) * steer;
		wheels[1].collider.steerAngle = 45 / (1 + Mathf.Abs(currentSpeed) / steeringreduction) * steer;
		return;
	}

	public virtual void SoundManager()
	{
		// Four engine layers are crossfaded by rpmRatio. The on-throttle sources scale with
		// throttle, and the off-throttle one with 0.8 minus throttle clamped to 0..0.8, so it is
		// silent at throttle 0.8 and above.
		float rpmRatio = engineRPM / maxEngineRPM;
		engineIdleSrc.volume = (1 - Mathfx.Sinerp(0, 1, Mathf.Clamp(rpmRatio * 2, 0, 1))) * fxVolume * generalVolume;
		engineIdleSrc.pitch = Mathfx.Lerp(0.9f, 1.1f, rpmRatio);
		engineLowOnSrc.volume = Mathfx.Parerp(0, 1, Mathf.Clamp(rpmRatio + 0.2f, 0, 1)) * throttle * fxVolume * generalVolume;
		engineLowOnSrc.pitch = Mathfx.Lerp(0.8f, 1.2f, rpmRatio);
		engineHighOnSrc.volume = Mathfx.Sinerp(0, 1, Mathf.Clamp(rpmRatio * 2 - 0.1f, 0, 1)) * throttle * fxVolume * generalVolume;
		engineHighOnSrc.pitch = Mathfx.Lerp(0.4f, 0.8f, rpmRatio);
		engineLowOffSrc.volume = Mathfx.Sinerp(0, 1, Mathf.Clamp(rpmRatio * 4, 0, 1)) * (0.8f - Mathf.Clamp(throttle, 0, 0.8f)) * fxVolume * generalVolume;
		engineLowOffSrc.pitch = Mathfx.Lerp(0.8f, 1.2f, rpmRatio);
		return;
	}

	public virtual int getNearest()
	{
		// Moves at most one waypoint per call, forward or back with wraparound, by comparing the
		// current, next and previous distances; a position far away is caught up with over several
		// frames.
		int nextID = nearestID + 1;
		if (nextID > array3Length - 1)
		{
			nextID = 0;
		}
		Vector3 nextPosition = array3dp[nextID].position;
		Vector3 carPosition = transform.position;
		float currentDistance = Vector3.Distance(array3dp[nearestID].position, carPosition);
		float nextDistance = Vector3.Distance(nextPosition, carPosition);
		float result = currentDistance;
		if (nextDistance < currentDistance)
		{
			nearestID = nextID;
			result = nextDistance;
		}
		else
		{
			int previousID = nearestID - 1;
			if (previousID < 0)
			{
				previousID = array3Length - 1;
			}
			float previousDistance = Vector3.Distance(array3dp[previousID].position, carPosition);
			if (previousDistance < currentDistance)
			{
				nearestID = previousID;
				result = previousDistance;
			}
		}
		// The index and distance are published to truckClassReference, where rank is read from at
		// the finish.
		truckClassReference.curvePoint = nearestID;
		truckClassReference.curvePointDist = result;
		return nearestID;
	}

	public virtual void moveTar1()
	{
		int nearest = getNearest();
		int target1ID = nearest + 2;
		int target2ID = nearest + 6;
		float throttleVelocity = 0;
		if (target1ID > array3Length - 1)
		{
			// Wraps past the end: with 50 waypoints and nearest 47, target1 is 49 and target2 is
			// −50 + 47 + 6 = 3.
			target1ID = 0 - array3Length + nearest + 2;
		}
		if (target2ID > array3Length - 1)
		{
			target2ID = 0 - array3Length + nearest + 6;
		}
		tarjetteGO.transform.position = array3dp[target1ID].position;
		tarjette2GO.transform.position = array3dp[target2ID].position;
		float lateralOffset = Mathf.Abs(transform.InverseTransformPoint(tarjette2GO.transform.position).x);
		// Target speed drops as the far waypoint lies further to the side: a lateral offset of 10
		// gives |170 − 60| = 110 km/h.
		float targetSpeed = Mathf.Abs(170 - lateralOffset * 6);
		if (currentSpeed < targetSpeed)
		{
			// The random smooth time varies how hard each autopilot truck accelerates or brakes
			// from frame to frame.
			throttle = Mathf.SmoothDamp(throttle, 1.0f, ref throttleVelocity, UnityEngine.Random.Range(0.02f, 0.18f));
		}
		else
		{
			throttle = Mathf.SmoothDamp(throttle, -1.0f, ref throttleVelocity, UnityEngine.Random.Range(0.01f, 0.14f));
		}
		return;
	}

	public virtual void startTimer()
	{
		initTime = Time.time;
		return;
	}

	public virtual void startLapTimer()
	{
		initLapTime = Time.time;
		return;
	}

	public virtual void stopLapTimer()
	{
		// Keeps the shorter lap; lapTimer 0 means no lap was being timed. It must run before
		// startLapTimer, because it reads lapTimer and then clears it.
		if (lapTimer <= truckClassReference.bestLap && lapTimer != 0)
		{
			truckClassReference.bestLap = lapTimer;
		}
		initLapTime = 0;
		lapTimer = 0;
		return;
	}

	public virtual void Main()
	{
		// Sizes wheels to hold every front and rear wheel; SetupWheelColliders writes into it, so
		// this must run first.
		wheels = new Wheel[frontWheels.Length + rearWheels.Length];
		return;
	}
}
