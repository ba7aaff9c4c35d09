/*
 * Drives the in-race HUD. Start caches the SpriteText components of the assigned objects and fills
 * the speed, position and lap labels from the static race state in game_manager_script. Update
 * does its heavier refresh only every fifth frame: it moves a packed-sprite clip to match the
 * speed and formats the total and lap timers. It also polls the P and V keys on every frame, using
 * edge flags so that a held key toggles only once. Pause state is the static
 * game_manager_script.pause_bool, and Start copies pauseMenu into the static pauseMenu_S so that
 * both pause toggles can reach it.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
public class gui_script : MonoBehaviour {
	public	GameObject gam;
	public	GameObject pack;
	
	public	GameObject TotalT;
	public	GameObject LapT;
	public	GameObject LapN;
	
	public	GameObject Pos;
	public	GameObject PosMax;
	public	GameObject LapMax;
	
	public	GameObject cache;
	
	private	SpriteText textfield;
	private	SpriteText textfieldTotalT;
	private	SpriteText textfieldLapT;
	private	SpriteText LapNum;
	private	SpriteText posText;
	private	SpriteText posMax;
	private	SpriteText lapMax;
	
	
	private	string textTotalTime;
	private	string textLapTime;
	
	
	private	GameObject gameManagerObject;
	private	game_manager_script gameManager;
	private	UVAnimation packed;
	
	
	
	private	int milliSec;
	private	int second;
	private	int minute;
	private	string minuteText = string.Empty;
	private	string secondText = string.Empty;
	private	string milliSecText = string.Empty;
	private	int lastPos;
	private	int lastLap;
	/// <summary>
	/// Frame counter for the throttled refresh. It counts up to 5 and is reset to 0 inside that
	/// block, so labels update on every fifth frame.
	/// </summary>
	private	int delais;
	
	public	GameObject menu;
	public	GameObject pauseMenu;
	/// <summary>
	/// Static copy of pauseMenu, so the static pauseBt_S can reach the menu without an instance. It
	/// holds the menu of whichever HUD ran Start last.
	/// </summary>
	public	static	GameObject pauseMenu_S;
	
	public	UIPanelManager panMan;
	public	GameObject LBL;
	public	SpriteText Name;
	
	/// <summary>
	/// Lets star fill the rank and medals only once. Start resets it to false.
	/// </summary>
	private	bool getRanks = false;
	
	public	SpriteText rank;
	public	GameObject med1;
	public	GameObject med2;
	public	GameObject med3;

	/// <summary>
	/// Edge flags that stay true while their key is held and clear on release, so pauseBt and vueBt
	/// fire once per press rather than every frame.
	/// </summary>
	private	bool boolPause;
	private	bool boolVue;

	
	/// <summary>
	/// Static view flag flipped by vueBt. Start forces it back to true for each race.
	/// </summary>
	public	static	bool camExt = true;
	
	
	public void Start ()
	{
		gameManagerObject = GameObject.Find("game_manager");
		
	
		textfield = gam.GetComponent<SpriteText>();
		
		textfieldTotalT = TotalT.GetComponent<SpriteText>();
		textfieldLapT = LapT.GetComponent<SpriteText>();
		LapNum = LapN.GetComponent<SpriteText>();
		
		posText = Pos.GetComponent<SpriteText>();
		posMax = PosMax.GetComponent<SpriteText>();
		lapMax = LapMax.GetComponent<SpriteText>();
		
		gameManager = gameManagerObject.GetComponent<game_manager_script>();
		// The AnimationSpeed clip is scrubbed by position in Update, acting as a speed gauge.
		packed = pack.GetComponent<PackedSprite>().GetAnim("AnimationSpeed");
		
		posMax.Text = "/"+game_manager_script.playerMax;
		posText.Text = "P>"+game_manager_script.pos;
		
		textfield.Text = gameManager.vitesse.ToString();
		
		// Game modes above 1 show the real lap count; other modes show "/X" because there is no
		// lap limit.
		if(scene_manager_script.gameMode>1)	lapMax.Text = "/"+game_manager_script.lapMax;
		else	lapMax.Text = "/X";
		
		LapNum.Text = "L>"+game_manager_script.lapNum;
		
		//UI pause menu
		if(game_manager_script.pause_bool)	pauseMenu.SetActiveRecursively(true);
		else	pauseMenu.SetActiveRecursively(false);
		
		camExt = true;
		
		// Must be assigned before pauseBt or pauseBt_S run, since both dereference pauseMenu_S.
		pauseMenu_S = pauseMenu;
		
		getRanks = false;
	}
	
	public void Update () 
	{
		delais++;
		
		if(delais==5)
		{
		// Maps speed to a clip position. For example, vitesse 100 gives 100/155 - 0.15 ≈ 0.495,
		// and 155 gives 0.85.
		packed.SetClipPosition(gameManager.vitesse/155f-0.15f);
		
		textfield.Text = gameManager.vitesse.ToString();
		
		
			// The fractional second is scaled to whole milliseconds. For example, timer 83.4567
			// gives milliSec 456, minute 1 and second 23, which displays as "01' 23'' 456".
			milliSec = (int)Mathf.Floor((game_manager_script.timer - Mathf.Floor(game_manager_script.timer))*1000);
			
			minute = (int)Mathf.Floor(Mathf.Floor(game_manager_script.timer)/60);
			second = (int)(Mathf.Floor(game_manager_script.timer)-minute*60);
			
			minuteText = minute.ToString();
			// Pads to two digits; minutes of 100 or more keep all their digits.
			if(minuteText.Length==1) minuteText =  "0"+minuteText;
			
			secondText = second.ToString();
			if(secondText.Length==1)		secondText = "0"+secondText;	
			
			milliSecText = milliSec.ToString();
			// Pads milliseconds to three digits: 5 becomes "005" and 45 becomes "045".
			if(milliSecText.Length==1)			milliSecText = "00"+milliSecText;//0,1,2,3...
			else if(milliSecText.Length==2)		milliSecText =  "0"+milliSecText;
			textfieldTotalT.Text = minuteText +"' "+ secondText+"'' "+ milliSecText;
		
		
			// Same formatting as the total time, applied to the current lap timer.
			milliSec = (int)Mathf.Floor((game_manager_script.lapTimer - Mathf.Floor(game_manager_script.lapTimer))*1000);
			
			minute = (int)Mathf.Floor(Mathf.Floor(game_manager_script.lapTimer)/60);
			second = (int)(Mathf.Floor(game_manager_script.lapTimer)-minute*60);
			
			minuteText = minute.ToString();
			if(minuteText.Length==1) minuteText =  "0"+minuteText;
			
			secondText = second.ToString();
			if(secondText.Length==1)		secondText = "0"+secondText;	
			
			milliSecText = milliSec.ToString();
			if(milliSecText.Length==1)			milliSecText = "00"+milliSecText;//0,1,2,3...
			else if(milliSecText.Length==2)		milliSecText =  "0"+milliSecText;
			textfieldLapT.Text = minuteText +"' "+ secondText+"'' "+ milliSecText;
				
		
		
		// Compares against the cached value so the label text is reassigned only when the lap or
		// position actually changes.
		if(lastLap != game_manager_script.lapNum)
		{	 
			LapNum.Text = "L>"+game_manager_script.lapNum;
			lastLap = game_manager_script.lapNum;
		}
		
		if(lastPos != game_manager_script.pos)
		{
			posText.Text = "P>"+game_manager_script.pos;
			lastPos = game_manager_script.pos;
		}
		
		delais = 0;
		
		}
		
		//keyboard
		if(Input.GetKey(KeyCode.P) && !game_manager_script.raceInit)
		{
			if(!boolPause)
			{
			boolPause = true;
			pauseBt();
			}
		}
		else{boolPause = false;}
		
		if(Input.GetKey(KeyCode.V))
		{
			if(!boolVue)
			{
			boolVue = true;
			vueBt();
			}
		}
		else{boolVue = false;}
		
	}
	
	
	public void accelerate ()
	{
		InputManagerIphone.acc = true;
	}
	public void brake ()
	{
		InputManagerIphone.braking = true;
	}
	
	
	public void hideCache ()
	{
		cache.active = false;
	}
	
	
	/// <summary>
	/// Static twin of pauseBt, for callers without an instance. It needs Start to have set
	/// pauseMenu_S first.
	/// </summary>
	public	static	void pauseBt_S()
	{
		game_manager_script.pause_bool = !game_manager_script.pause_bool;
		if(game_manager_script.pause_bool)	pauseMenu_S.SetActiveRecursively(true);
		else	pauseMenu_S.SetActiveRecursively(false);
	}
	
	
	public void pauseBt()
	{
		game_manager_script.pause_bool = !game_manager_script.pause_bool;
		//UI pause menu
		if(game_manager_script.pause_bool)	pauseMenu_S.SetActiveRecursively(true);
		else	pauseMenu_S.SetActiveRecursively(false);
	}
	
	
	public void vueBt()
	{
		camExt = !camExt;
	}
	
	/// <summary>
	/// Unlike the toggles, this always unpauses and hides this instance's pauseMenu.
	/// </summary>
	public void resume()
	{
		game_manager_script.pause_bool = false;
		pauseMenu.SetActiveRecursively(false);
	}
	
	public void restart()
	{
		scene_manager_script.restart();
		if(game_manager_script.pause_bool)	game_manager_script.pause_bool = false;
	}
	public void exit()
	{
		game_manager_script.pause_bool = false;
		// Invoke finds loader by its name string, so renaming that method silently stops the scene
		// change.
		Invoke("loader",0.2f);

	}
	
	/// <summary>
	/// On the first call it waits 0.5 s, hides LBL, shows the player name and final rank, and
	/// enables the medal for ranks 1 to 3. Later calls skip that part. Every call then waits 2.3 s
	/// and re-enables LBL.
	/// </summary>
	public IEnumerator star()
	{			
		panMan.MoveForward();
		
		// The flag is set right after the first wait, so a second call started during that 0.5 s
		// would also enter this block.
		if(getRanks == false)
		{
		yield return new WaitForSeconds(0.5f);
		
		int finalRank = scene_manager_script.pos;
		
		LBL.SetActiveRecursively(false);
		getRanks = true;
		
		Name.Text = scene_manager_script.player_name;
		rank.Text = finalRank.ToString();
		
		
		
		
		// Clearing all three medals first means at most one shows. Ranks outside 1 to 3 leave all
		// of them hidden.
		med1.active = false;
		med2.active = false;
		med3.active = false;
		
		switch (finalRank) 
		{
		case 1: 	
			med1.active = true;//top
			break;
			
		case 2: 
			med2.active = true;//top
			break;
			
		case 3: 
			med3.active = true;//top
			break;
			
		default:
			med1.active = false;
			med2.active = false;
			med3.active = false;
			break;
		}
		}
		
		yield return new WaitForSeconds(2.3f);
		
		LBL.SetActiveRecursively(true);
		
		
	}
	
	
	public void startEnd ()
	{
		game_manager_script.pause_bool = false;
		pauseMenu.SetActiveRecursively(false);
		
		menu.SetActiveRecursively(false);
		// star only runs its waits when started through StartCoroutine; calling star() directly
		// does nothing.
		StartCoroutine(star());
	}
	
	public void loader()
	{
	 // Platform 0 returns to "GUI_menu 1"; any other value goes to "GUI_menu 2".
	 if(scene_manager_script.plateforme == 0)	Application.LoadLevel("GUI_menu 1");
	 else	Application.LoadLevel("GUI_menu 2");
	}
}
