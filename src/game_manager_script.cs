/// <summary>
/// Runs one race scene. Awake resets the static race state for the game mode. The Start coroutine
/// queues and loads the GUI and track scenes, plays a skippable camera preview, spawns the trucks
/// into the static truckArray and runs the countdown before clearing raceInit. Each frame, Update
/// applies pause changes, derives timer and lapTimer from stored start times and, once lapNum
/// passes lapMax, schedules the end menu; LateUpdate then re-ranks the trucks. The truckClass
/// records are shared with the spawned vehicles through truckClassReference, ranked here by lap and
/// waypoint progress, and handed to scene_manager_script.truckTab when the end scene loads.
/// </summary>
[System.Serializable]
public class truckClass {
    public UnityEngine.GameObject truck;
    public string Name;
    public int rank;
    public int lap;
    /// <summary>
    /// computeRanks puts a truck ahead when, on the same lap, its curvePoint is higher, or equal
    /// with a smaller curvePointDist.
    /// </summary>
    public int curvePoint;
    public float curvePointDist;
    public float bestLap;
    public float totalTime;
    public int points;
    public int totalPoints;
    public truckClass () {
        Name= "noName";
        curvePointDist= -1;
        bestLap= 1000000;
    }
}
[System.Serializable]
public class opposant {
    public string Name;
    /// <summary>
    /// Applied to both the truck_body and truck_lp renderers of the AI truck spawned in the slot
    /// with the same index.
    /// </summary>
    public UnityEngine.Material colori;
    public int pts;
    public opposant () { Name= "noName"; }
}
[System.Serializable]
public class game_manager_script : UnityEngine.MonoBehaviour {
    /// <summary>
    /// pause_bool is the requested state and pauseTemp the state last applied, so Update calls
    /// pauseOn or pauseOff only when the two differ.
    /// </summary>
    public static bool pause_bool;
    public static bool pauseTemp;
    /// <summary>
    /// Awake sets this to 1 when gameMode is 1, which also runs without opponents, and to 6
    /// otherwise.
    /// </summary>
    public static int playerMax = 6;
    public static int lapMax = 3;
    /// <summary>
    /// Stays true until initRaceDelay seconds after the start fade-out; while true,
    /// OnApplicationPause does not open the pause menu.
    /// </summary>
    public static bool raceInit = true;
    public static UnityEngine.Transform[] waypoints;
    public static UnityEngine.Collider[] checkpoints;
    public static float timer;
    /// <summary>
    /// initTime and initLapTime hold the Time.time a timer started at; 0 means stopped, and Update
    /// then leaves timer or lapTimer at its last value.
    /// </summary>
    float initTime;
    public static float lapTimer;
    float initLapTime;
    public static float lap1;
    public static float lap2;
    public static float lap3;
    public static int lapNum;
    public static int pos;
    bool loaded;
    bool ended;
    /// <summary>
    /// truckArray is sized from this in Main; initTrucks then sets it to 0 when gameMode is 1 and 5
    /// otherwise, and fills that many AI slots.
    /// </summary>
    public int opposantNumber;
    public bool withOpposant;
    public static truckClass[] truckArray;
    public UnityEngine.GameObject playerTruck;
    public truckClass playerTruckClass;
    public UnityEngine.GameObject iaTruck;
    public UnityEngine.Camera mainCamera;
    public int vitesse;
    public float initRaceDelay= 7;
    public UnityEngine.AudioSource soundStart1;
    public UnityEngine.AudioSource soundStart2;
    UnityEngine.AudioSource[] soundsArray;
    public UnityScript.Lang.Array activeSoundsArray= new UnityScript.Lang.Array();
    /// <summary>
    /// Read by slot index k-1, so it needs an entry for every AI start slot.
    /// </summary>
    public opposant[] opposants;
    public bool endPreview;
    public UnityEngine.GUITexture fadePannel_S;
    UnityEngine.Texture2D[] textureArray;
    public UIPanelManager panelM;
    public UnityEngine.Material mat1;
    public UnityEngine.Material mat2;
    UnityEngine.Material player_color;
    UnityEngine.Texture playerTexture;
    public virtual void Awake() {
        // These fields are static and keep their values across scene loads, so each race must
        // reset them here.
        raceInit= true;
        pause_bool= false;
        timer= 0;
        initTime= 0;
        lapTimer= 0;
        initLapTime= 0;
        lap1= 0;
        lap2= 0;
        lap3= 0;
        lapNum= 0;
        if(scene_manager_script.gameMode== 1)
        {
            withOpposant= false;
            playerMax= 1;
            pos= 1;
        }
        else
        {
            withOpposant= true;
            playerMax= 6;
            pos= 0;
        }
        // In gameMode 3 the track follows champTrack, with a champTrack of 0 first set to 1.
        if(scene_manager_script.gameMode== 3)
        {
            if(scene_manager_script.champTrack== 0)scene_manager_script.champTrack= 1;
            scene_manager_script.track= scene_manager_script.champTrack;
        }
    }
    public virtual System.Collections.IEnumerator Start() {
        {
            scene_manager_script.playZik1();
            if(scene_manager_script.plateforme== 0)scene_manager_script.queue.Push("gui_ingame 1");
            else scene_manager_script.queue.Push("gui_ingame 2");
            scene_manager_script.queue.Push("scene_"+ scene_manager_script.track);
            scene_manager_script.loadQueue();
            // Waits a fixed 5 seconds, then until the load queue is empty.
            yield return new UnityEngine.WaitForSeconds(5f);
            while(scene_manager_script.queue.length!= 0)yield return null;
            yield return new UnityEngine.WaitForSeconds(0.5f);
            scene_manager_script.stopZik();
            // The panel is made fully opaque before the loading screen is removed, so the preview
            // opens on black and each fadeOut below reveals a shot.
            setFade(1f);
            scene_manager_script.loadingOff();
            previewPoint[] previewPoints= trackPreview.previewPointsArray;
            if(previewPoints.Length> 0)
            {
                // Each preview point moves the camera linearly from startPos to endPos over
                // processTime seconds while facing targetPoint; with processTime 4, two seconds in
                // gives proc 0.5, the midpoint. A touch or key sets endPreview and skips all
                // remaining points.
                for(int i= 0;i< previewPoints.Length;++i){
                    previewPoint p= previewPoints[i];
                    if(this.endPreview)break;
                    this.mainCamera.transform.position = p.startPos.transform.position;
                    float proc= 0;
                    float startTime= UnityEngine.Time.time;
                    float endTime= startTime+ p.processTime;
                    // Not awaited: the fade runs alongside the camera move and takes about half a
                    // second.
                    StartCoroutine(fadeOut());
                    while(UnityEngine.Time.time< endTime){
                        if(this.endPreview)break;
                        if(UnityEngine.Input.touchCount> 0 || UnityEngine.Input.anyKey)
                        {
                            this.endPreview = true;
                            break;
                        }
                        proc = (UnityEngine.Time.time- startTime)/ p.processTime;
                        this.mainCamera.transform.position = UnityEngine.Vector3.Lerp(p.startPos.transform.position, p.endPos.transform.position, proc);
                        this.mainCamera.transform.LookAt(p.targetPoint.transform);
                        yield return null;
                    }
                }
            }
            soundStart1.volume= scene_manager_script.volumeFx* scene_manager_script.volumeGeneral;
            soundStart2.volume= scene_manager_script.volumeFx* scene_manager_script.volumeGeneral;
            // Awaited so the screen is fully covered before the trucks spawn and the camera
            // switches.
            yield return StartCoroutine(fadeIn());
            initTrucks();
            // Must follow initTrucks, which sets the playerTexture this method changes.
            setTextureBias();
            // Collected after the trucks spawn so their audio sources are included; pauseOn only
            // pauses sources in this list.
            soundsArray= UnityEngine.Object.FindObjectsOfType(typeof(UnityEngine.AudioSource)) as UnityEngine.AudioSource[];
            initCamera();
            UnityEngine.GameObject guiInputs= UnityEngine.GameObject.Find("GUI_inputs");
            guiInputs.GetComponent<gui_script>().hideCache();
            this.loaded = true;
            // Runs in parallel with the fade-out and the delay below; see startSounds for the
            // countdown timing.
            StartCoroutine(startSounds());
            gui_script.camExt = true;
            yield return StartCoroutine(fadeOut());
            scene_manager_script.playZik2();
            UnityEngine.GameObject.FindWithTag("guiCam").GetComponent<UnityEngine.Camera>().enabled = true;
            yield return new UnityEngine.WaitForSeconds(initRaceDelay);
            game_manager_script.raceInit = false;
        }
    }
    public virtual void OnApplicationPause() {
        if(!pause_bool & ! raceInit)gui_script.pauseBt_S();
    }
    public virtual void Update() {
        // Parses as (!pause_bool) == pauseTemp, which is true exactly when the two differ;
        // pause_bool true and pauseTemp false gives false == false.
        if(! pause_bool== pauseTemp)
        {
            if(pause_bool)pauseOn();
            else pauseOff();
            pauseTemp = pause_bool;
        }
        // The race is over once lapNum reaches lapMax + 1; solo mode never takes this path. The
        // end screen and the results are started once.
        if(lapNum== lapMax+ 1 && scene_manager_script.gameMode!= 1 && !ended)
        {
            ended = true;
            UnityEngine.GameObject guiInputs= UnityEngine.GameObject.Find("GUI_inputs");
            guiInputs.GetComponent<gui_script>().startEnd();
            // The 8-second delay leaves the end screen up before the results scene loads;
            // plateforme picks which results scene.
            if(scene_manager_script.plateforme== 0)Invoke("gotoMenuFin1", 8f);
            else Invoke("gotoMenuFin2", 8f);
        }
        // Time.time stops advancing while pauseOn holds timeScale at 0, so both timers freeze
        // during a pause.
        if(initTime!= 0)timer = UnityEngine.Time.time- initTime;
        if(initLapTime!= 0)lapTimer = UnityEngine.Time.time- initLapTime;
    }
    /// <summary>
    /// LateUpdate runs after every Update call of the frame; without opponents no ranking is done.
    /// </summary>
    public virtual void LateUpdate() {
        if(this.loaded && this.withOpposant)computeRanks();
    }
    /// <summary>
    /// Timed from its start: with initRaceDelay 7, three soundStart1 beeps play at 4, 5 and 6
    /// seconds, soundStart2 at 7, and a last panel step at 8, with panelM advancing once after each
    /// sound.
    /// </summary>
    public virtual System.Collections.IEnumerator startSounds() {
        yield return new UnityEngine.WaitForSeconds(initRaceDelay- 3);
        soundStart1.Play();
        panelM.MoveForward();
        yield return new UnityEngine.WaitForSeconds(1f);
        soundStart1.Play();
        panelM.MoveForward();
        yield return new UnityEngine.WaitForSeconds(1f);
        soundStart1.Play();
        panelM.MoveForward();
        yield return new UnityEngine.WaitForSeconds(1f);
        soundStart2.Play();
        panelM.MoveForward();
        yield return new UnityEngine.WaitForSeconds(1f);
        panelM.MoveForward();
    }
    public virtual void startTimer() {
        initTime = UnityEngine.Time.time;
    }
    public virtual void startLapTimer() {
        initLapTime = UnityEngine.Time.time;
    }
    /// <summary>
    /// Copies the lapTimer from the last Update into lap1, lap2 or lap3 by lapNum; other lapNum
    /// values store nothing, and the lap timer is reset either way.
    /// </summary>
    public virtual void stopLapTimer() {
        int currentLap= lapNum;
        if(currentLap== 1)lap1 = lapTimer;
        else if(currentLap== 2)lap2 = lapTimer;
        else if(currentLap== 3)lap3 = lapTimer;
        initLapTime = 0;
        lapTimer = 0;
    }
    /// <summary>
    /// Walks the children of the startPosition object in order. The first opposantNumber slots get
    /// AI trucks and the next one gets the player, after which the loop stops, so the player lands
    /// at index opposantNumber and any later slots are ignored.
    /// </summary>
    public virtual void initTrucks() {
        if(scene_manager_script.gameMode== 1)opposantNumber= 0;
        else opposantNumber = 5;
        UnityEngine.Transform startPositions= UnityEngine.GameObject.FindWithTag("startPosition").GetComponent<UnityEngine.Transform>();
        int k= 1;
        System.Collections.IEnumerator enumerator= UnityScript.Lang.UnityRuntimeServices.GetEnumerator(startPositions);
        while(enumerator.MoveNext()){
            UnityEngine.Transform tempStart= enumerator.Current as UnityEngine.Transform;
            truckClass TruckClass= new truckClass();
            truckArray[k- 1]= TruckClass;
            if(k<= opposantNumber)
            {
                UnityEngine.GameObject tempIa= UnityEngine.Object.Instantiate(this.iaTruck, tempStart.position+ new UnityEngine.Vector3(0f, 0.5f, 0f), tempStart.rotation) as UnityEngine.GameObject;
                // diff 1 gives AI difficulty 3, diff 2 a random 2 or 3, and diff 3 a random 1 or
                // 2; other values leave the vehicleia default.
                int difficultyLevel= scene_manager_script.diff;
                if(difficultyLevel== 1)tempIa.GetComponent<vehicleia>().difficulty = 3;
                else if(difficultyLevel== 2)tempIa.GetComponent<vehicleia>().difficulty = UnityEngine.Mathf.RoundToInt(UnityEngine.Random.Range(2f, 3.1f));
                else if(difficultyLevel== 3)tempIa.GetComponent<vehicleia>().difficulty = UnityEngine.Mathf.RoundToInt(UnityEngine.Random.Range(1f, 2.1f));
                tempIa.GetComponent<vehicleia>().truckClassReference = TruckClass;
                TruckClass.truck= tempIa;
                TruckClass.Name= opposants[k- 1].Name;
                tempIa.transform.Find("body/truck_body").renderer.material = opposants[k- 1].colori;
                tempIa.transform.Find("body/truck_lp").renderer.material = opposants[k- 1].colori;
            }
            else
            {
                UnityEngine.GameObject player= UnityEngine.Object.Instantiate(this.playerTruck, tempStart.position+ new UnityEngine.Vector3(0f, 0.5f, 0f), tempStart.rotation) as UnityEngine.GameObject;
                player.GetComponent<Vehicle>().truckClassReference = TruckClass;
                if(scene_manager_script.truck== 2)player_color = mat2;
                else player_color = mat1;
                player.transform.Find("truck_body").renderer.material = player_color;
                // Kept for setTextureBias, which gives it a stronger mipmap bias.
                playerTexture = player.transform.Find("truck_body").renderer.material.mainTexture;
                TruckClass.truck= player;
                TruckClass.Name= scene_manager_script.player_name;
                break;
            }
            ++k;
        }
        playerTruckClass = truckArray[truckArray.Length- 1];
    }
    public virtual void pauseOn() {
        pause_bool = true;
        // timeScale 0 stops scaled time and physics steps. Only sources playing now are recorded,
        // so pauseOff resumes exactly those.
        UnityEngine.Time.timeScale = 0f;
        for(int s= 0;s< soundsArray.Length;++s){
            UnityEngine.AudioSource as_S= soundsArray[s];
            if(as_S.isPlaying){
                as_S.Pause();
                activeSoundsArray.Add(as_S);
            }
        }
    }
    public virtual void pauseOff() {
        pause_bool = false;
        System.Collections.IEnumerator enumerator= UnityScript.Lang.UnityRuntimeServices.GetEnumerator(activeSoundsArray);
        while(enumerator.MoveNext()){
            UnityEngine.AudioSource sound= enumerator.Current as UnityEngine.AudioSource;
            sound.Play();
        }
        activeSoundsArray.Clear();
        UnityEngine.Time.timeScale = 1f;
    }
    public virtual void initCamera() {
        this.mainCamera.GetComponent<cameraManager>().enabled = true;
    }
    /// <summary>
    /// Leaves ranks unchanged while any truck is on the first or last waypoint. Otherwise a
    /// selection pass repeatedly takes the leader among the unranked trucks: highest lap first,
    /// then highest curvePoint, then smallest curvePointDist. It gives that truck rank i+1 and
    /// removes it. For example, A (lap 2, point 5, dist 3), B (lap 2, point 5, dist 1) and C (lap
    /// 1, point 9) rank B 1, A 2, C 3.
    /// </summary>
    public virtual void computeRanks() {
        bool ok= false;
        System.Collections.IEnumerator enumerator= UnityScript.Lang.UnityRuntimeServices.GetEnumerator(truckArray);
        while(enumerator.MoveNext()){
            truckClass truck= enumerator.Current as truckClass;
            if(truck.curvePoint== 0 || truck.curvePoint== waypoints.Length- 1)ok = true;
        }
        if(!ok)
        {
            UnityScript.Lang.Array tempTruck= new UnityScript.Lang.Array(truckArray);
            for(int i= 0;i< truckArray.Length;++i){
                int lap= -1;
                int curvePoint= -1;
                float curvePointDist= 1000f;
                int indice= -1;
                truckClass truck= null;
                for(int j= 0;j< tempTruck.length;++j){
                    truck = tempTruck[j] as truckClass;
                    if(truck.lap== lap)
                    {
                        lap = truck.lap;
                        if(truck.curvePoint> curvePoint)
                        {
                            curvePoint = truck.curvePoint;
                            curvePointDist = truck.curvePointDist;
                            indice = j;
                        }
                        else if(truck.curvePoint== curvePoint && truck.curvePointDist- curvePointDist< 0f)
                        {
                            curvePointDist = truck.curvePointDist;
                            indice = j;
                        }
                    }
                    else if(truck.lap> lap)
                    {
                        curvePoint = truck.curvePoint;
                        curvePointDist = truck.curvePointDist;
                        indice = j;
                        lap = truck.lap;
                    }
                }
                truckClass t= tempTruck[indice] as truckClass;
                t.rank = i+ 1;
                tempTruck.RemoveAt(indice);
            }
            pos = playerTruckClass.rank;
        }
    }
    /// <summary>
    /// Both end methods copy every truck record into scene_manager_script.truckTab before loading
    /// the end scene, so the results outlive this scene; they differ only in the scene name.
    /// </summary>
    public virtual void gotoMenuFin1() {
        System.Collections.IEnumerator enumerator= UnityScript.Lang.UnityRuntimeServices.GetEnumerator(truckArray);
        while(enumerator.MoveNext()){
            truckClass truck= enumerator.Current as truckClass;
            scene_manager_script.truckTab.Push(truck);
        }
        UnityEngine.Application.LoadLevel("GUI_fin 1");
    }
    public virtual void gotoMenuFin2() {
        System.Collections.IEnumerator enumerator= UnityScript.Lang.UnityRuntimeServices.GetEnumerator(truckArray);
        while(enumerator.MoveNext()){
            truckClass truck= enumerator.Current as truckClass;
            scene_manager_script.truckTab.Push(truck);
        }
        UnityEngine.Application.LoadLevel("GUI_fin 2");
    }
    /// <summary>
    /// Raises the panel alpha from 0 to 1 in about half a second, since t grows by twice deltaTime
    /// per frame, and Lerp clamps the final overshoot to 1. The panel stays active, keeping the
    /// screen covered.
    /// </summary>
    public virtual System.Collections.IEnumerator fadeIn() {
        fadePannel_S.color = new UnityEngine.Color(fadePannel_S.color.r, fadePannel_S.color.g, fadePannel_S.color.b, 0f);
        fadePannel_S.GetComponent<UnityEngine.GUITexture>().active = true;
        float t= 0;
        while(t< 1){
            t += UnityEngine.Time.deltaTime* 2f;
            float interValue= UnityEngine.Mathf.Lerp(0f, 1f, t);
            float value= UnityEngine.Mathf.Lerp(0f, 1f, interValue);
            fadePannel_S.color = new UnityEngine.Color(fadePannel_S.color.r, fadePannel_S.color.g, fadePannel_S.color.b, value);
            yield return null;
        }
        fadePannel_S.GetComponent<UnityEngine.GUITexture>().active = true;
    }
    /// <summary>
    /// Reverse of fadeIn, ending by deactivating the panel so it no longer draws.
    /// </summary>
    public virtual System.Collections.IEnumerator fadeOut() {
        fadePannel_S.color = new UnityEngine.Color(fadePannel_S.color.r, fadePannel_S.color.g, fadePannel_S.color.b, 1f);
        fadePannel_S.GetComponent<UnityEngine.GUITexture>().active = true;
        float t= 0;
        while(t< 1){
            t += UnityEngine.Time.deltaTime* 2f;
            float interValue= UnityEngine.Mathf.Lerp(0f, 1f, t);
            float value= UnityEngine.Mathf.Lerp(1f, 0f, interValue);
            fadePannel_S.color = new UnityEngine.Color(fadePannel_S.color.r, fadePannel_S.color.g, fadePannel_S.color.b, value);
            yield return null;
        }
        fadePannel_S.GetComponent<UnityEngine.GUITexture>().active = false;
    }
    public virtual void setFade(float v) {
        fadePannel_S.color = new UnityEngine.Color(fadePannel_S.color.r, fadePannel_S.color.g, fadePannel_S.color.b, v);
    }
    /// <summary>
    /// A negative mipmap bias samples sharper mip levels: -0.5 for every loaded Texture2D and -1
    /// for the player's texture.
    /// </summary>
    public virtual void setTextureBias() {
        textureArray = UnityEngine.Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Texture2D)) as UnityEngine.Texture2D[];
        for(int i= 0;i< textureArray.Length;++i){
            UnityEngine.Texture2D texture= textureArray[i];
            texture.mipMapBias = -0.5f;
        }
        this.playerTexture.mipMapBias = -1;
    }
    /// <summary>
    /// Sizes truckArray from the current opposantNumber; initTrucks writes truckArray[k-1] for each
    /// slot it fills.
    /// </summary>
    public virtual void Main() {
          truckArray= new truckClass[opposantNumber+ 1];
    }
}
