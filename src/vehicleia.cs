/*
 * Drives a four-wheeled vehicle around a waypoint loop without player input, on Unity wheel
 * colliders. Start builds one collider per wheel transform, front wheels first. It then caches the
 * colliders by corner and creates two empty target objects. Each frame, Update runs this chain:
 * measure speed, choose targets and throttle (moveTar1, iaTest, GetInput), then steer, shift gears
 * and apply torque, in that order. FixedUpdate adds anti-roll and drag forces, and OnTriggerEnter
 * counts checkpoints into laps. Waypoint progress, laps and times are written into
 * truckClassReference; the wheels array must be allocated (Main) before SetupWheelColliders fills
 * it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/*
    This is the heart of the vehicle controller.
    It is quite a handful as it handles all the physics,
    wheel graphics.

    (A recurring part of this vehicle controller is the Wheel class,
    defined at the end of this script)

    You should always know what your doing to a certain extent when
    modifying values in a vehicle controller to get the desired behavior.
*/

[System.Serializable]
public class vehicleia : MonoBehaviour
{
	/// <summary>
	/// Waypoint transforms read from game_manager_script.waypoints; getNearest and moveTar1 index
	/// into them with wraparound at both ends.
	/// </summary>
	private Transform[] array3dp;
	private int array3Length;
	/// <summary>
	/// Index of the waypoint currently judged closest, updated by getNearest one step at a time
	/// from 0.
	/// </summary>
	private int nearestID;
	/// <summary>
	/// Shared result slot for every raycast in this class; only the hit or miss is acted on.
	/// </summary>
	private RaycastHit hit1;
	private bool ray1;

	private GameObject go;
	private game_manager_script scpt;
	
	/// <summary>
	/// True until the first crossing of checkpoint 0, which starts the race instead of closing a
	/// lap.
	/// </summary>
	private bool firstTime = true;
	/// <summary>
	/// Checkpoints passed in the current lap; Start sets it to the checkpoint count so the very
	/// first crossing of checkpoint 0 is accepted.
	/// </summary>
	private int check;
	
	/// <summary>
	/// Two empty objects placed on waypoints ahead; GetInput steers toward the sum of their local
	/// positions.
	/// </summary>
	private Transform tarjette;
	private Transform tarjette2;
	private GameObject tarjetteGO;
	private GameObject tarjette2GO;
	
	private Vector3 vectorDir;
	
	/// <summary>
	/// Lateral bias added to the steering target; iaTest pushes it on raycast hits and shrinks it
	/// by 5% each call.
	/// </summary>
	public float offset = 0;
	
	/// <summary>
	/// SetupWheel copies these suspension values into each new collider; wheelRadius overrides the
	/// collider radius.
	/// </summary>
	public float suspensionRange = 0.1f;
    public float suspensionDamper = 50;
    public float suspensionSpringFront = 18500;
    public float suspensionSpringRear = 9000;
    public float wheelRadius = 0.5f;
    /// <summary>
    /// Its localPosition becomes the rigidbody's center of mass.
    /// </summary>
    public Transform centerOfMassObj;
    /// <summary>
    /// Set by moveTar1 through SmoothDamp toward 1 or -1; GetInput forces it to -1 while reversing.
    /// A negative value while moving forward means braking.
    /// </summary>
    private float throttle;
    private float steer;
	
	
	/// <summary>
	/// Speed in km/h at which the 45 degree steer limit halves, because the limit is
	/// 45/(1+|speed|/steeringreduction).
	/// </summary>
	public float steeringreduction;
	
	/// <summary>
	/// Mirrors brakeObject's active state, so the object is toggled only when braking starts or
	/// stops.
	/// </summary>
	private bool brake = false;
	public GameObject brakeObject;

    /// <summary>
    /// Gear ratios; UpdateGears multiplies rear-left wheel rpm by the current ratio to get engine
    /// rpm.
    /// </summary>
    public float[] gearArray;
    public int currentGear = 0;
    public float downgradeGearLimit;
    public float upgradeGearLimit;
	
    /// <summary>
    /// Base drive torque, reduced with speed as Bikepower/(1+speed/80); for example, 100 becomes 50
    /// at 80 km/h.
    /// </summary>
    public float Bikepower = 100;
	private float backWheelRPM;
	private float minSpeed;
    public float maxEngineRPM = 10000;
    /// <summary>
    /// Speed cap in km/h above which no forward torque is applied; Update holds it at 60 before the
    /// start and after the finish.
    /// </summary>
    public float maxSpeed = 160;
    private float engineRPM;
    private float clutchedEngineRPM;
    private float currentEnginePower;
    private float currentSpeed;


    // the Transform of the wheel graphics (tires)
    public Transform[] frontWheels;
    /// <summary>
    /// Front wheels fill the first slots of wheels and rear wheels the rest, so InitializeWheelVars
    /// and UpdateGears depend on this order.
    /// </summary>
    public Transform[] rearWheels;
    // every single wheel vehicle has: 
    // with a wheelcollider, a wheelhit, 
    // a Transform of its collider gameobject, 
    // a transform of its graphics,
    // references to bool flags defining the wheel driving and turning behavior
    private Wheel[] wheels;
    /// <summary>
    /// Forward (wfc) and sideways (wfcS) friction shapes given to every collider; their stiffness
    /// is overwritten each frame by surface.
    /// </summary>
    private WheelFrictionCurve wfc;
    private WheelFrictionCurve wfcS;

    
    /// <summary>
    /// Corner shortcuts for ApplyStabilizator, filled from fixed wheel indices in
    /// InitializeWheelVars.
    /// </summary>
    private Transform  transfFR;
    private Transform  transfFL;
	private Transform  transfBR;
	private Transform  transfBL;
	
	private WheelCollider collidFR;
    private WheelCollider collidFL;
	private WheelCollider collidBR;
	private WheelCollider collidBL;

    public GameObject partL;
    private ParticleEmitter partLEmitter;

    public GameObject partR;
    private ParticleEmitter partREmitter;
	
	/// <summary>
	/// Found by the "skidmark" tag in Start; UpdateWheelGraphics skips skid marks when it is null.
	/// </summary>
	private Skidmarks skidmarks;
	
    //reset	
    private float resetTimer = 0;

    //IA
    public int difficulty = 1;
	/// <summary>
	/// Target-speed penalty per unit of lateral distance to the far target; initdifficulty replaces
	/// it for levels 1 to 3.
	/// </summary>
	private float difficultyParameter = 5;
	/// <summary>
	/// Upper bound of the random SmoothDamp time when accelerating; a smaller value reaches full
	/// throttle faster.
	/// </summary>
	private float smoothThrottle = 0.02f;
	
	/// <summary>
	/// Selects which of five raycast probes iaTest fires this call; it starts at 0, so the first
	/// call probes nothing.
	/// </summary>
	private int testId = 0;

		


	//race
	public truckClass truckClassReference;

    //view
    private bool boolChange = true;
    /// <summary>
    /// Detail level currently shown; it starts true, so the high-detail set is assumed visible at
    /// spawn.
    /// </summary>
    private bool boolModel = true;
    public GameObject[] tabHigh;
    public GameObject[] tabLow;
	private bool delais = false;
	
	
	//time
	private bool initRaceTruck = true;
	private float timer = 0;
	private float initTime = 0;
	private float lapTimer = 0;
	private float initLapTime = 0;
	private int lapNum = 0;
	//end time
	
	private float dist;
	
	//if block
	private bool reverse = false;
	/// <summary>
	/// Counts frames spent slow, with throttle high and an obstacle ahead; it triggers unBlock past
	/// 50.
	/// </summary>
	private int blockedTime;
	
	
	
    /// <summary>
    /// Runs before Start, so array3dp is set when Start caches its length.
    /// </summary>
    public virtual void Awake()
    {	
    	array3dp = game_manager_script.waypoints;
    	timer = 0;
    	initTime = 0;
    	lapTimer = 0;
    	initLapTime = 0;
    	lapNum = 0;
    }
    
    
    
    /// <summary>
    /// SetupWheelColliders must come first, because InitalizeGearBox and InitializeWheelVars index
    /// into the filled wheels array.
    /// </summary>
    public virtual void Start()
    {
		SetupWheelColliders();

        SetupCenterOfMass();
        
		InitalizeGearBox();
		
		InitparticlesBrake();
		
		SetupCenterOfMass();
		
		// An object tagged "skidmark" must exist, or the chained GetComponent call fails.
		skidmarks = GameObject.FindWithTag("skidmark").GetComponent<Skidmarks>();
		
		tarjetteGO = new GameObject();
		tarjette2GO = new GameObject();
		
		tarjette = tarjetteGO.transform;
		tarjette2 = tarjette2GO.transform;
		
		initdifficulty();
		
		go = GameObject.Find("game_manager");
		scpt = go.GetComponent<game_manager_script>();
		
		// Equal to the checkpoint count, so OnTriggerEnter's first-branch condition holds at the
		// first crossing of checkpoint 0.
		check = game_manager_script.checkpoints.Length;
		
		array3Length = array3dp.Length;
		
		InitializeWheelVars();
		
		initPush();
		
    }
    
    public virtual void initPush()
	{
		// Adds 2,000,000 along the vehicle's local forward axis once at start, so it leaves the
		// grid moving.
		rigidbody.AddRelativeForce(Vector3.forward * 2000000);
	}
    
    public virtual void Update()
    {	
    	delais = !delais;
    	
    	// Before the race begins, speed is capped at 60. Once raceInit goes false, the cap returns
    	// to 160 and both timers start, only once.
    	if(initRaceTruck == true)
		{
    		maxSpeed = 60;
    		
    		if(!game_manager_script.raceInit)
    		{
    			maxSpeed = 160;
    			initRaceTruck = false;
    			startTimer();
				stopLapTimer();
    			startLapTimer();
    		}
		}
		
		// Local forward velocity in m/s times 3.6 gives km/h, negative when rolling backward; 10
		// m/s reads as 36.
		currentSpeed = transform.InverseTransformDirection(rigidbody.velocity).z * 3.6f;
						
		GetInput();
		
		
						
		Check_If_Car_Is_Flipped();
		
		
		
		
		// Camera distance drives both the detail swap and whether wheel graphics are turned and
		// spun.
		dist = Vector3.Distance(transform.position, Camera.main.transform.position);
		

		UpdateWheelGraphics();
		
		
		
		if(dist < 30)
		{
			boolChange = true;
		}
		else
		{
			boolChange = false;
		}
		
		
		
		// changeModel runs only when the detail level crosses the 30 unit threshold, not every
		// frame.
		if(boolChange != boolModel)
		{
			boolModel = boolChange;
			changeModel(boolModel);
		}
		
		// ApplyThrottle reads currentEnginePower, which UpdateGears sets, so the gear step must
		// come first.
		ApplySteering();
		UpdateGears();
		ApplyThrottle();
		
		//Time
		if(lapNum == game_manager_script.lapMax + 1 && initTime != 0)
		{
			timer = Time.time - initTime;
			truckClassReference.totalTime = timer;
			
			initTime = 0;
			initLapTime = 0;
			maxSpeed = 60;
		}
		
		// This block adds a 3000 offset to the running total. It is skipped in the finish frame
		// because the block above has already zeroed initTime.
		if(initTime != 0)
		{
			timer = Time.time - initTime + 3000;
			truckClassReference.totalTime = timer;
		}
		
		
		if(initLapTime != 0)
		{
			lapTimer = Time.time - initLapTime;
		}
		
	}
    
    public virtual void FixedUpdate()
    {
    	ApplyStabilizator();
    }
	
	
	/// <summary>
	/// checkpoints is compared by reference with the entered collider, so only those exact
	/// colliders count.
	/// </summary>
	public virtual void OnTriggerEnter(Collider other)
	{
	
		// Reaching checkpoint 0 counts only after every checkpoint has been passed, since check
		// starts at the checkpoint count. The first crossing starts the race without closing a lap
		// timer.
		if(other == game_manager_script.checkpoints[0] && check == game_manager_script.checkpoints.Length)
		{
			
			// Later crossings close the running lap, which may set a best lap, and start the next
			// one.
			if(firstTime)
			{
				firstTime = false;
			}
			
			else if(!firstTime)
			{
				stopLapTimer();
				startLapTimer();
			}
			// Checkpoint 0 was just passed, so the next expected checkpoint is index 1.
			check = 1;
			truckClassReference.lap++;
			lapNum++;
		}
		
		else if(other == game_manager_script.checkpoints[check % game_manager_script.checkpoints.Length])
		{
			check++;
		}
	}
	

    
    public virtual void InitalizeGearBox()
    {
        // Circumference times wheel rpm times 0.06 gives km/h, here at the wheel rpm matching 1000
        // engine rpm in first gear. With radius 0.5 and ratio 10, the wheel turns 100 rpm, giving
        // about 18.85 km/h.
        minSpeed = 2 * Mathf.PI * wheels[1].collider.radius * (1000 / gearArray[0]) * .06f;
    }
    
    public virtual void InitparticlesBrake()
    {
    	// partL and partR must carry a legacy ParticleEmitter; ApplyThrottle toggles emit on both.
    	partLEmitter = partL.particleEmitter;
        partREmitter = partR.particleEmitter;
    }
    
    
    
    /// <summary>
    /// wheels must already be allocated with at least frontWheels.Length + rearWheels.Length slots.
    /// </summary>
    public virtual void SetupWheelColliders()
    {
        //Adds wheel colliders to the vehicle
        SetupWheelFrictionCurve();
        // setup the Wheel Class instances with wheelcolliders,wheelhits and graphics
        int t = 0;
        foreach (Transform wheel in frontWheels)
        {
            wheels[t] = SetupWheel(wheel, true);
            t++;
        }
        foreach (Transform wheel in rearWheels)
        {
            wheels[t] = SetupWheel(wheel, false);
            t++;
        }
    }
    
    public virtual void SetupWheelFrictionCurve()
    {
    	// Forward grip peaks at slip 0.5 and falls to 70 by slip 1; sideways grip peaks later at
    	// slip 3 and levels off at slip 8. The struct is copied into each collider.
    	wfc = new WheelFrictionCurve();
       
            wfc.extremumSlip = 0.5f;
            wfc.extremumValue = 150;
            wfc.asymptoteSlip = 1;
            wfc.asymptoteValue = 70;
            wfc.stiffness = 4;
       
            wfcS = new WheelFrictionCurve();
       
            wfcS.extremumSlip = 3;
            wfcS.extremumValue = 160;
            wfcS.asymptoteSlip = 8;
            wfcS.asymptoteValue = 70;
            wfcS.stiffness = 4;
    }
    
    public virtual Wheel SetupWheel(Transform wheelTransform, bool isFrontWheel)
    {
        // instantiate new GO
        GameObject wheelColliderGO = new GameObject(wheelTransform.name + " Collider");
        // Layer 11 is set on each collider object.
        wheelColliderGO.layer = 11;
        // set GO's transform to wheel transform
        wheelColliderGO.transform.position = wheelTransform.position;
        wheelColliderGO.transform.parent = transform;
        wheelColliderGO.transform.rotation = wheelTransform.rotation;
        // create and add wheelcollider to wheelcollider GO 
        // then define values for the WC
        WheelCollider wc = wheelColliderGO.AddComponent(typeof(WheelCollider)) as WheelCollider;
        wc.suspensionDistance = suspensionRange;
        // suspensionSpring returns a struct copy, so the edited spring only takes effect when
        // assigned back.
        JointSpring spring = wc.suspensionSpring;
        if (isFrontWheel) spring.spring = suspensionSpringFront;
        else spring.spring = suspensionSpringRear;
        spring.damper = suspensionDamper;
        wc.suspensionSpring = spring;
        // create the wheel class and return it as a result of this function
        Wheel wheel = new Wheel();
        wheel.collider = wc;
        wheel.colliderObject = wc.transform;
        wc.forwardFriction = wfc;
        wc.sidewaysFriction = wfcS;
        wheel.wheelGraphic = wheelTransform;
        wheel.wheelHit = new WheelHit();
        wheel.collider.radius = wheelRadius;
        
        // Front wheels get a parent "steer column", so UpdateWheelGraphics can yaw the parent for
        // steering while rolling the graphic about its own axis.
        if (isFrontWheel)
        {
            wheel.steerWheel = true;

            //add a steer column
            wheelColliderGO = new GameObject(wheelTransform.name + " Steer Column");
            wheelColliderGO.transform.position = wheelTransform.position;
            wheelColliderGO.transform.rotation = wheelTransform.rotation;
            wheelColliderGO.transform.parent = this.transform;

            //now we need to parent this wheel graphics to this new steering wheel gameobject
            wheelTransform.parent = wheelColliderGO.transform;
        }
        else wheel.driveWheel = true;
        
        return wheel;
    }
    
    public virtual void SetupCenterOfMass()
    {
        rigidbody.centerOfMass = centerOfMassObj.localPosition;
    }
    
    /// <summary>
    /// Levels outside 1 to 3 keep the defaults of 5 and 0.02. At level 3, a lateral offset of 5
    /// gives a target speed of 170-40 = 130 km/h.
    /// </summary>
    public virtual void initdifficulty()
    {
    	if(difficulty == 1)
    	{
    		difficultyParameter = 4;
    		smoothThrottle = 0.1f;
    	}
    	else if(difficulty == 2)
    	{
    		difficultyParameter = 6;
    		smoothThrottle = 0.13f;
    	}
    	else if(difficulty == 3)
    	{
    		difficultyParameter = 8;
    		smoothThrottle = 0.15f;
    	}
    }
    
    public virtual void InitializeWheelVars()
    {
    	// Assumes the front list is left then right and the rear list likewise, with at least two
    	// of each.
    	transfFR = wheels[1].collider.transform;
    	transfFL = wheels[0].collider.transform;
    	transfBR = wheels[3].collider.transform;
    	transfBL = wheels[2].collider.transform;
        collidFR = wheels[1].collider;
        collidFL = wheels[0].collider;
        collidBR = wheels[3].collider;
        collidBL = wheels[2].collider;
    }
    
    
    
    /// <summary>
    /// steerVelocity restarts at 1 every call and smoothTime is 0.02, so steer follows its target
    /// almost at once.
    /// </summary>
    public virtual void GetInput()
    {
        
        float smoothTime = 0.02f;
		float steerVelocity = 1;
		
		moveTar1();
		
		iaTest();
        
        // Adds the two targets' local positions, then scales x by 1/8 and clamps it to [-1,1];
        // targets at local x 3 and 5 give full right lock.
        vectorDir = transform.InverseTransformPoint(tarjetteGO.transform.position) + transform.InverseTransformPoint(tarjette2GO.transform.position);
        vectorDir.x = vectorDir.x + offset;
        
        // While reversing, the steer sign flips, because steered wheels turn the body the other
        // way when rolling backward; throttle -1 overrides moveTar1.
        if(reverse)
        {
        	steer = Mathf.SmoothDamp(steer, Mathf.Clamp(-vectorDir.x/8,-1,1), ref steerVelocity, smoothTime);
        	throttle = -1;
        }
		
		else
		{
			steer = Mathf.SmoothDamp(steer, Mathf.Clamp(vectorDir.x/8,-1,1), ref steerVelocity, smoothTime);
		}

    }
    
    
    
    /// <summary>
    /// Enables one detail set and disables the other through the legacy active property.
    /// </summary>
    public virtual void changeModel(bool highDetail)
    {
    	GameObject[] tabGO1;
    	GameObject[] tabGO2;
    	if(highDetail)
    	{
    		tabGO1 = tabHigh;
    		tabGO2 = tabLow;
    		
    	}
    	else
    	{
    		tabGO1 = tabLow;
    		tabGO2 = tabHigh;
    		
    	}
    	
    	
    	for(int i=0; i<tabGO1.Length; i++)
    	{
    		tabGO1[i].active = true;
    	}
    	
    	for(int j=0; j<tabGO2.Length; j++)
    	{
    		tabGO2[j].active = false;
    	}
    }
    
    
    
    public virtual void Check_If_Car_Is_Flipped()
    {
        // A roll angle between 80 and 280 degrees means the vehicle is on its side or roof; five
        // seconds of this triggers FlipCar.
        if (transform.localEulerAngles.z > 80 && transform.localEulerAngles.z < 280) resetTimer = resetTimer + Time.deltaTime;
        else resetTimer = 0;
        if (resetTimer > 5) FlipCar();
        // Mask 256 is layer 8 only. A miss while still slow and at full throttle leaves
        // blockedTime unchanged rather than resetting it.
        if(currentSpeed < 10 && throttle > 0.8f)
        {
	        int layerMask = 256;
	        if(Physics.Raycast(transform.position, transform.TransformDirection (new Vector3(0,0,1)), out hit1,10,layerMask))
	        {
	        	blockedTime++;
	        	if(blockedTime > 50){
	        				StartCoroutine( unBlock());
	        	
	        				}
	        	
	        }
	        
        }
        else
        {
        	blockedTime = 0;
        }
        
    }
    /// <summary>
    /// Sets reverse for three seconds; GetInput then drives backward with mirrored steering.
    /// </summary>
    public virtual IEnumerator unBlock()
    {	
     	reverse = true;
    	yield return new WaitForSeconds(3);
    	reverse = false;
    }
    public virtual void FlipCar()
    {
        // LookRotation with the default world up keeps the heading but clears roll and pitch;
        // velocities are zeroed so it does not tumble again.
        transform.rotation = Quaternion.LookRotation(transform.forward);
        transform.position = transform.position + (Vector3.up * 0.5f);
        rigidbody.velocity = Vector3.zero;
        rigidbody.angularVelocity = Vector3.zero;
        resetTimer = 0;
        currentEnginePower = 0;
    }
    
    /// <summary>
    /// The counter i starts at -1 and is raised first, so it equals the array index inside the
    /// loop.
    /// </summary>
    public virtual void UpdateWheelGraphics()
    {
        int i = -1;
        float forwardSlip;
        float sidewaysSlip;
        float slipLimit;
        float skidWidth;
		Vector3 skidPlacement;
		
		
		
		
		
        foreach (Wheel wheel in wheels)
        {
        	i++;
            // update graphics matrix on every frame
            if(wheel.collider.GetGroundHit(out wheel.wheelHit))
            {
            	// Sets the graphic 0.5 above the contact point, keeping the collider's horizontal
            	// position.
            	wheel.wheelGraphic.position = new Vector3(wheel.colliderObject.position.x, wheel.wheelHit.point.y + 0.5f, wheel.colliderObject.position.z);
				
				// A contact surface with dynamic friction 0.25 gets stiffer curves (9 and 11) than
				// every other surface (5 and 7).
				if(wheel.wheelHit.collider.material.dynamicFriction == 0.25f)
				{
					WheelFrictionCurve forwardCurve = wheel.collider.forwardFriction;
					forwardCurve.stiffness = 9;
					wheel.collider.forwardFriction = forwardCurve;
					
					
					WheelFrictionCurve sidewaysCurve = wheel.collider.sidewaysFriction;
					sidewaysCurve.stiffness = 11;
					wheel.collider.sidewaysFriction = sidewaysCurve;
					
				}
				
				else
				{
					WheelFrictionCurve forwardCurve = wheel.collider.forwardFriction;
					forwardCurve.stiffness = 5;
					wheel.collider.forwardFriction = forwardCurve;
					
					
					WheelFrictionCurve sidewaysCurve = wheel.collider.sidewaysFriction;
					sidewaysCurve.stiffness = 7;
					wheel.collider.sidewaysFriction = sidewaysCurve;
				}
				
							
				sidewaysSlip = Mathf.Abs(wheel.wheelHit.sidewaysSlip);
				forwardSlip = Mathf.Abs(wheel.wheelHit.forwardSlip);
				
				// Rear wheels mark at slip above 6 with width 0.5; steered wheels need slip above
				// 9 and draw width 0.3.
				slipLimit = 6;
				skidWidth = 0.5f;
				
				//position 
				skidPlacement = new Vector3(0,0.1f,0);
				
				// Indices 2 and 3 are the rear-left and rear-right wheels, shifted 0.2 sideways in
				// opposite directions.
				if(i == 2) skidPlacement = new Vector3(0.2f,0.13f,0);
				if(i == 3) skidPlacement = new Vector3(-0.2f,0.13f,0);
				
				
				if(wheel.steerWheel)
					{
						slipLimit = 9;
						skidWidth = 0.3f;
					}
				
				if(sidewaysSlip > slipLimit && skidmarks != null)
				{
					// The contact point is offset in local space, converted back to world and led
					// by one frame of velocity. Intensity is (slip-limit)*2, so rear sideways slip
					// 8 gives 4.
					wheel.lastSkidMark = skidmarks.AddSkidMark(transform.TransformPoint(transform.InverseTransformPoint(wheel.wheelHit.point) + skidPlacement) + rigidbody.velocity*Time.deltaTime, -wheel.wheelHit.normal,(sidewaysSlip-slipLimit)*2, wheel.lastSkidMark, skidWidth);
				}
				else if(forwardSlip > slipLimit && skidmarks != null)
				{
					wheel.lastSkidMark = skidmarks.AddSkidMark(transform.TransformPoint(transform.InverseTransformPoint(wheel.wheelHit.point) + skidPlacement) + rigidbody.velocity*Time.deltaTime, -wheel.wheelHit.normal,(forwardSlip-slipLimit)*2, wheel.lastSkidMark, skidWidth);
				}
				
				else
				{
					// -1 ends the current trail, so the next mark starts a new one.
					wheel.lastSkidMark = -1;
				}
				
			}
			
			
			else
			{
				// Airborne wheels hang at full suspension travel below the collider.
				wheel.wheelGraphic.position = wheel.collider.transform.position + new Vector3 (0, -suspensionRange, 0);
			}
			
				if(dist < 30)
				{
					
		        if (wheel.steerWheel)
		        {
		        	Vector3 turnAngle = wheel.wheelGraphic.parent.localEulerAngles;
		            // Same angle formula as ApplySteering, applied to the steer column parent.
		            turnAngle.y = steer * (45 / (1 + Mathf.Abs(currentSpeed) / steeringreduction));
		            wheel.wheelGraphic.parent.localEulerAngles = turnAngle;
		        }
		        // rpm*6 equals rpm*360/60 degrees per second, so 100 rpm turns the graphic 600
		        // degrees per second.
		        wheel.wheelGraphic.Rotate(wheel.collider.rpm *6* Time.deltaTime, 0, 0);
		        
		        }
	        
		}
		
    }
    
    public virtual void UpdateGears()
    {
        // Engine rpm comes from wheels[2], the rear-left wheel given the setup order.
        Wheel w = wheels[2];
        backWheelRPM = w.collider.rpm;
        engineRPM = backWheelRPM * (gearArray[currentGear]);
        
        currentEnginePower = Bikepower / (1+(currentSpeed/80));
        
        // Shifts at most one gear per frame, staying within the first and last entries of
        // gearArray.
        if (engineRPM < downgradeGearLimit && currentGear != 0) currentGear--;
        else if (engineRPM > upgradeGearLimit && currentGear != gearArray.Length - 1) currentGear++;

    }
    
    public virtual void ApplyThrottle()
    {
        //torque
        float brakeTorque = 0;
        float torque = 0;
        // Negative throttle while moving forward brakes all wheels at 300 per unit of throttle, so
        // -1 gives 300. Spark emitters run only above 70 km/h.
        if (Mathf.Sign(throttle) < 0 && currentSpeed > 0)
        {
        	if(brake == false)
        	{
        	brakeObject.active = true;
        	brake = true;
        	}
        	
       		brakeTorque = -throttle * 300;
       		
       		
			if(currentSpeed > 70)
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
        	
        	if(brake)
        	{
        	brakeObject.active = false;
        	brake = false;
        	}
        	
        }
        
        
        // Mathf.Sign returns 1 for 0, so zero throttle takes this branch with zero torque. Reverse
        // torque needs the vehicle already rolling backward, slower than 20 km/h; at exactly 0
        // km/h, negative throttle gives neither brake nor torque.
        if ((Mathf.Sign(throttle) > 0 && !(currentSpeed >= maxSpeed)))
        torque = throttle * currentEnginePower;
		
        else if((Mathf.Sign(throttle) < 0 && currentSpeed < 0) && (currentSpeed > -20))
        torque = throttle * currentEnginePower;
        
         // Motor torque goes only to drive (rear) wheels, while brake torque, zero unless braking,
         // is written to every wheel each frame.
         foreach (Wheel wheel in wheels)
        {
            WheelCollider w = wheel.collider;
            
            if (wheel.driveWheel) w.motorTorque = torque;
            
            w.brakeTorque = brakeTorque;

        }
    }
    
    public virtual void ApplyStabilizator()
    {
    	
    	WheelHit Hit;
    	float travelFL = 1.0f;
        float travelFR = 1.0f;
        float travelBL = 1.0f;
        float travelBR = 1.0f;
        
        
        float antiRoll = 150000;
        Vector3 drag = -rigidbody.velocity*500;
        
      	float forward_diffTimesAbsForce;
        float right_diffTimesAbsForce;
        float antiSwing;
        float antiBalancing;
        
        
        
        bool FL = collidFL.GetGroundHit(out Hit);
        if (FL) 
        {
        	// A contact farther below the collider gives a larger value: a local y of -0.6 gives
        	// 0.4. Airborne wheels keep the default 1.
        	travelFL = (-transfFL.InverseTransformPoint( Hit.point ).y - 0.5f)*4;
        	// Each grounded wheel not on the 0.25-friction surface gets a drag of -500 times the
        	// velocity at its position.
        	if(Hit.collider.material.dynamicFriction != 0.25f) rigidbody.AddForceAtPosition(drag,transfFL.position);
        	
        }
        bool FR = collidFR.GetGroundHit(out Hit);
        if (FR) 
        {
             travelFR = (-transfFR.InverseTransformPoint( Hit.point ).y - 0.5f)*4;
             if(Hit.collider.material.dynamicFriction != 0.25f) rigidbody.AddForceAtPosition(drag,transfFR.position);
        }
        
        bool BL = collidBL.GetGroundHit(out Hit);
        if (BL) 
        {
        	travelBL = (-transfBL.InverseTransformPoint( Hit.point ).y - 0.5f)*4;
        	if(Hit.collider.material.dynamicFriction != 0.25f) rigidbody.AddForceAtPosition(drag,transfBL.position);
        }
        
        bool BR = collidBR.GetGroundHit(out Hit);
        if (BR) 
        {
             travelBR = (-transfBR.InverseTransformPoint( Hit.point ).y - 0.5f)*4;
             if(Hit.collider.material.dynamicFriction != 0.25f) rigidbody.AddForceAtPosition(drag,transfBR.position);
        }
         
        // Left-minus-right travel differences, scaled by 150000, build the anti-roll terms;
        // front-to-rear differences add a quarter-strength pitch term.
        forward_diffTimesAbsForce = (travelFL-travelFR) * antiRoll;
        right_diffTimesAbsForce = (travelBL-travelBR) * antiRoll;
        antiSwing = (travelFL-travelBL) * antiRoll * 0.25f;
        antiBalancing = (travelFR-travelBR) * antiRoll * 0.25f;
            
            
            
        // With front travels 0.4 and 0.8 and zero pitch terms, FL is pushed up by 60000 and FR
        // down by 60000, leveling the axle. Only grounded wheels receive force.
        if(FL == true)rigidbody.AddForceAtPosition(transfFL.up * -(forward_diffTimesAbsForce-antiSwing),transfFL.position);
        if(FR == true)rigidbody.AddForceAtPosition(transfFR.up *  (forward_diffTimesAbsForce+antiBalancing),transfFR.position);
            
        if(BL == true)rigidbody.AddForceAtPosition(transfBL.up * -(right_diffTimesAbsForce-antiSwing),transfBL.position);
        if(BR == true)rigidbody.AddForceAtPosition(transfBR.up *  (right_diffTimesAbsForce+antiBalancing),transfBR.position);
    }
    
    public virtual void ApplySteering()
    {
        // With steeringreduction 50 at 100 km/h, the limit is 45/3 = 15 degrees, times steer.
        wheels[0].collider.steerAngle = 45/(1+Mathf.Abs(currentSpeed)/steeringreduction)*steer;
        wheels[1].collider.steerAngle = 45/(1+Mathf.Abs(currentSpeed)/steeringreduction)*steer;
        
    }
    
    /// <summary>
    /// Each call fires one probe on layer 8, cycling through left (3 units), front-left (8), ahead
    /// (10), front-right (8) and right (3). Left hits raise offset, moving the target to the right,
    /// and right hits lower it.
    /// </summary>
    public virtual void iaTest()
    {
        int layerMask = 256;
        
        float step = 2;
        
        switch(testId)
        {
        	case 1:
        	{
        	if(Physics.Raycast(transform.position, transform.TransformDirection (new Vector3(-0.25f,0,0)), out hit1,3,layerMask))
	        {	
	        	offset += step/2;
	        }
        	break;
        	}
        	
        	case 2:
        	{
        	if(Physics.Raycast(transform.position, transform.TransformDirection (new Vector3(-0.5f,0,1)), out hit1,8,layerMask))
	        {
	        	offset += step;
	        }
        	break;
        	}
        	case 3:
        	{
        	if(Physics.Raycast(transform.position, transform.TransformDirection (new Vector3(0,0,1)), out hit1,10,layerMask))
	        {	
	        	// Random.Range with int arguments (-1, 2) returns -1, 0 or 1, so a hit dead ahead
	        	// shifts the offset either way or not at all.
	        	offset += Mathf.RoundToInt(Random.Range(-1, 2))*step;
	        }
	        break;
	        }
	        
	        case 4:
        	{
        	if(Physics.Raycast(transform.position, transform.TransformDirection (new Vector3(0.5f,0,1)), out hit1,8,layerMask))
	        {	
	        	offset -= step;
	        }
	        break;
	        }
	        
	        case 5:
        	{
        	if(Physics.Raycast(transform.position, transform.TransformDirection (new Vector3(0.25f,0,0)), out hit1,3,layerMask))
	        {	
	        	offset -= step/2;
	        }
        	break;
        	}
			
        }
        testId++;
        if(testId > 5) testId = 1;
        
        // The decay runs every call, hit or not: a +2 bump becomes 1.9, then 1.805.
        offset *= 0.95f;
    }
    
    


	/// <summary>
	/// Aims at the waypoints 2 and 6 past the nearest. The wraparound keeps both indices in range
	/// only when there are at least 6 waypoints.
	/// </summary>
	public virtual void moveTar1()
	{
		int nearest = getNearest();
        
        int target1ID = nearest+2;
        int target2ID = nearest+6;
        float throttleVelocity = 0;
        
        // Indices past the end wrap to the start: with 100 waypoints and a nearest index of 99,
        // target1ID becomes 1.
        if(target1ID > array3Length-1) target1ID = 0-array3Length+nearest+2;
        if(target2ID > array3Length-1) target2ID = 0-array3Length+nearest+6;
        
        tarjetteGO.transform.position = array3dp[target1ID].position;
		tarjette2GO.transform.position = array3dp[target2ID].position;
		
		float lateralOffset = Mathf.Abs(transform.InverseTransformPoint(tarjette2GO.transform.position).x);
		
        
        // The farther the distant target lies sideways, the lower the target speed, kept between
        // 60 and 160 km/h; a lateral 10 at parameter 4 gives 130.
        float speedIA = Mathf.Clamp(170-(lateralOffset*difficultyParameter), 60, 160);
        
        
        if(currentSpeed < speedIA)
        {
        	// throttleVelocity restarts at 0 each call, and the random smooth time varies how
        	// quickly each vehicle reaches full throttle.
        	throttle = Mathf.SmoothDamp(throttle, 1, ref throttleVelocity, Random.Range(smoothThrottle-0.08f,smoothThrottle));
        }
        
        else
        {
        	throttle = Mathf.SmoothDamp(throttle, -1, ref throttleVelocity, Random.Range(0.01f,0.14f));
        	
        }
        
        
        
	}
	
	
	/// <summary>
	/// Compares only the current, next and previous waypoints, so nearestID moves at most one index
	/// per call and takes several frames to catch up after a jump. The result is also written into
	/// truckClassReference.
	/// </summary>
	public virtual int getNearest()
	{
		int id = nearestID+1;
		if(id > array3Length-1) id = 0;
		
		Vector3 next = array3dp[id].position;
		
		Vector3 pos = transform.position;
		
		float dist = Vector3.Distance(array3dp[nearestID].position, pos);
		float distNext = Vector3.Distance(next, pos);
		
		float distFinal = dist;
		
		if(distNext < dist)
		{
			nearestID = id;
			distFinal = distNext;
		}
		
		else
		{
		
			int prevID = nearestID-1;
			if (prevID < 0) prevID = array3Length-1;
			
			Vector3 prev = array3dp[prevID].position;
			float distPrev = Vector3.Distance(prev, pos);
			
			if(distPrev < dist)
			{
				nearestID = prevID;
				distFinal = distPrev;
			}
		}
		
		truckClassReference.curvePoint = nearestID;
		truckClassReference.curvePointDist = distFinal;
		
		return nearestID;
	}
	
	
	public virtual void startTimer()
	{
		initTime = Time.time;
	}
	
	public virtual void startLapTimer()
	{
		initLapTime = Time.time;
	}
	
	public virtual void stopLapTimer()
	{
		
		// bestLap must start above any real lap time for the first lap to register; a zero
		// lapTimer, as at the race start, is never recorded.
		if(lapTimer <= truckClassReference.bestLap && lapTimer != 0)
		{
			truckClassReference.bestLap = lapTimer;
		}
		
		// Zero marks the lap clock as stopped, so Update stops advancing lapTimer.
		initLapTime = 0;
		lapTimer = 0;
	}
	//End Race
	
    public virtual void Main()
    {
    // Sizes wheels to hold every front and rear wheel; it must run before SetupWheelColliders
    // writes into the array.
    wheels = new Wheel[frontWheels.Length + rearWheels.Length];
    }



    // a nested class in a class that defines a single vehicle wheels behavior
    // wraps the unity wheelcollider, adds wheel graphics etc

    public class Wheel
    {
        public WheelCollider collider;
        public Transform colliderObject;
        public Transform wheelGraphic;
        /// <summary>
        /// Kept as a field, so GetGroundHit can write the latest contact directly into it.
        /// </summary>
        public WheelHit wheelHit;
        public bool driveWheel;
        public bool steerWheel;
        /// <summary>
        /// Handle of the last skid mark laid, passed back to continue the trail; -1 means no trail
        /// is running.
        /// </summary>
        public int lastSkidMark = -1;

    }

}
