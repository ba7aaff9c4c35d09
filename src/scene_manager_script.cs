/*
 * Persistent manager whose static fields carry game state between scenes: player name, mode,
 * track, championship points, volumes, localized strings and leaderboard lists. Awake must run
 * before the static helpers are used. It sizes the loading overlay, picks the platform, parses the
 * text asset and restores saved settings. It then loads the menu and copies the audio source,
 * clips and panel manager into static fields. loadQueue and Update stream the queued levels and
 * add them once all are downloaded, and restart shows the overlay before loading the race scene.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class scene_manager_script : MonoBehaviour {

	public static int plateforme;

	public static string player_name;
	public static string langue;

	public TextAsset texte;

	public static int truck = 0;
	public static int gameMode = 0;
	public static int track = 1;
	public static int diff = 1;
	public static int champTrack = 1;

	public static Array DataArrayFr = new Array();
	public static Array DataArrayEn = new Array();

	public static Array rankName1 = new Array();
	public static Array rankScore1 = new Array();
	public static Array rankName2 = new Array();
	public static Array rankScore2 = new Array();
	public static Array rankName3 = new Array();
	public static Array rankScore3 = new Array();

	/// <summary>
	/// 1-based finishing place, used by the results screen to highlight a row.
	/// </summary>
	public static int pos = 6;
	public static Array truckTab = new Array();
	/// <summary>
	/// Championship totals for six trucks, indexed like game_manager_script.truckArray.
	/// </summary>
	public static Array playersPts = new Array(new object[]{0, 0, 0, 0, 0, 0});

	public static float score = 10000000;

	// Address of the score server that both score URLs are built on; the host points it elsewhere.
	public static string scoreServer = "http://203.0.113.7";

	public static float itemToLoad;
	public static bool loadingFrame;
	public static float bytesLoaded;
	public static string tempName;
	public static Array queue = new Array();

	public static float volumeGeneral = 0.5f;
	public static float volumeMusique = 0.5f;
	public static float volumeFx = 0.5f;
	public static float sensitivity = 0.5f;

	public AudioSource musiqueSource;
	public static AudioSource musiqueSource_S;

	private float musiqueVolumeTemp;
	private float generalVolumeTemp;

	public AudioClip zik1,zik2;
	public static AudioClip zik1_S,zik2_S;


	public UIPanelManager panM;
	public static UIPanelManager panM_S;

	public GUITexture loading_S;
	public Texture2D textureMini;

	public static GUITexture loading_Static;

	public  void  Awake (){
		if (Screen.width<=490)
		loading_S.texture=textureMini;
		
		// Centres a screen-sized rectangle on the texture so the overlay covers the whole screen.
		loading_S.pixelInset=new Rect(0-Screen.width/2,0-Screen.height/2,Screen.width,Screen.height);
		loading_S.active=false;
		loading_Static=loading_S;

		// Keeps this object, and the objects the static references point to, alive across each
		// LoadLevel.
		DontDestroyOnLoad (this);
		langue = Application.systemLanguage.ToString();
		// 2 in the editor or web player, 1 when either screen side exceeds 490 pixels, otherwise
		// unchanged (0 at start), which selects the first menu scene.
		if(Application.isEditor || Application.isWebPlayer)
			plateforme = 2;
		else if(Screen.width > 490 || Screen.height > 490)
			plateforme = 1;

		XMLData();
	
		if(PlayerPrefs.HasKey("general"))
			volumeGeneral = PlayerPrefs.GetFloat("general");
		if(PlayerPrefs.HasKey("musique"))
			volumeMusique = PlayerPrefs.GetFloat("musique");
		if(PlayerPrefs.HasKey("fx"))
			volumeFx = PlayerPrefs.GetFloat("fx");
		if(PlayerPrefs.HasKey("sensitivity"))
			sensitivity = PlayerPrefs.GetFloat("sensitivity");

		if(plateforme == 0)
			Application.LoadLevel("GUI_menu 1");
		else 
			Application.LoadLevel("GUI_menu 2");

		generalVolumeTemp = volumeGeneral;
		musiqueVolumeTemp = volumeMusique;

		// Music volume is the product of the general and music settings: with the defaults, 0.5 ×
		// 0.5 = 0.25.
		musiqueSource.volume = 1 * volumeGeneral * volumeMusique;

 		musiqueSource.clip = zik1;
 		musiqueSource.Play();


 		musiqueSource_S = musiqueSource;
 		zik1_S =zik1;
 		zik2_S=zik2;
 		panM_S=panM;
 	}
	public  void  Update (){

		// Each queued level reports stream progress from 0 to 1, so the sum reaches itemToLoad,
		// the queue length, only when every level is fully downloaded; the additive load then runs
		// once.
		if(loadingFrame) {
			bytesLoaded = 0;
			for(int i = 0; i <= queue.length - 1; i++) {
				tempName = (string)queue[i];
				bytesLoaded = bytesLoaded + Application.GetStreamProgressForLevel(tempName);
			}
			if(bytesLoaded == itemToLoad) {
				loadingFrame = false;
				finishLoad();
			}
		}


		// The temp fields hold the last applied values, so the volume is reassigned only when a
		// setting changes.
		if(musiqueVolumeTemp != volumeMusique || generalVolumeTemp != volumeGeneral){
			generalVolumeTemp = volumeGeneral;
			musiqueVolumeTemp = volumeMusique;
			musiqueSource.volume = 1 * volumeGeneral * volumeMusique;
		}

		
		
  	}

	/// <summary>
	/// Pushes every fr and en element inside texte elements in document order, so textID(n) returns
	/// the n-th string of the chosen language.
	/// </summary>
	public void XMLData(){

		

		string myString = texte.text;

		TinyXmlReader xml = new TinyXmlReader (myString);
		
		while(xml.Read()) { 
			if(xml.tagName == "texte"  && xml.isOpeningTag) { 
				while(xml.Read("texte")) { 
					if(xml.tagName == "fr"  && xml.isOpeningTag) { 
						DataArrayFr.Push(xml.content);              
					}
					if(xml.tagName == "en"  && xml.isOpeningTag) { 
						DataArrayEn.Push(xml.content);              
					}
				}
			}
		}
		
	}

	public static void XMLRanking(string t){

		// All six lists are cleared first, so each call replaces the previous leaderboard; names
		// and scores pair up by index within each rank group.
		rankName1.Clear();
		rankScore1.Clear();
		rankName2.Clear();
		rankScore2.Clear();
		rankName3.Clear();
		rankScore3.Clear();

		TinyXmlReader xml = new TinyXmlReader (t);
		
		while(xml.Read()) { 
			if(xml.tagName == "rank1"  && xml.isOpeningTag) { 
				while(xml.Read("rank1")) { 
					if(xml.tagName == "name"  && xml.isOpeningTag) { 
						rankName1.Push(xml.content);              
					}
					if(xml.tagName == "score"  && xml.isOpeningTag) { 
						rankScore1.Push(xml.content);              
					}
				}
			}
			if(xml.tagName == "rank2"  && xml.isOpeningTag) { 
				while(xml.Read("rank2")) { 
					if(xml.tagName == "name"  && xml.isOpeningTag) { 
						rankName2.Push(xml.content);              
					}
					if(xml.tagName == "score"  && xml.isOpeningTag) { 
						rankScore2.Push(xml.content);              
					}
				}
			}
			if(xml.tagName == "rank3"  && xml.isOpeningTag) { 
				while(xml.Read("rank3")) { 
					if(xml.tagName == "name"  && xml.isOpeningTag) { 
						rankName3.Push(xml.content);              
					}
					if(xml.tagName == "score"  && xml.isOpeningTag) { 
						rankScore3.Push(xml.content);              
					}
				}
			}
		}
		
	}

	public static void  gotoPage ( string destination  ){
		
		Application.LoadLevel(destination);

	}

	public static void loadQueue() {
		var i = 0;
		itemToLoad = 0;
		// Counts the queued levels that cannot be loaded yet; if there are none, they are added at
		// once.
		for(i = 0; i <= queue.length - 1; i++) {
			tempName = (string)queue[i];
			if(!Application.CanStreamedLevelBeLoaded(tempName))
				itemToLoad = itemToLoad + 1;
		}
		if(itemToLoad > 0) {
			// Update sums the progress of every level in the queue, loaded ones too.
			itemToLoad = queue.length;
			loadingFrame = true;
			bytesLoaded = 0;
		}
		else
			finishLoad();
	}

	public static void finishLoad() { // called by loadQueue() and Update(). The final stage of the queue-loadout. It loads all levels in the queue.
		var i = 0;
		for(i = 0; i <= queue.length - 1; i++) {
			tempName = (string)queue[i];
			Application.LoadLevelAdditive (tempName);
		}
		// Emptying the queue lets the next loadQueue handle only newly queued levels.
		queue.Clear();
	}

	/// <summary>
	/// Only a French system language selects the French strings; every other value uses English.
	/// </summary>
	public static string textID (int id){
		
		string texte = null;
		string l = langue;
		if( l == "French"){
			texte = (string)DataArrayFr[id];
		}
		else if( l == "en"){
			texte = (string)DataArrayEn[id];
		}
		else{
			texte = (string)DataArrayEn[id];
		}
		
		return texte;
	}

	/// <summary>
	/// Integer percentage of screen width, truncated: 33 on an 800-pixel screen gives 264.
	/// </summary>
	public static int scaleX( int percent){
		return Screen.width * percent / 100;
	}

	public static int scaleY( int percent){
		return Screen.height * percent / 100;
	}

	/// <summary>
	/// Shows the loading overlay before loading the race scene; loadingOff hides it.
	/// </summary>
	public static void restart(){
		loadingOn();
		Application.LoadLevel("game_manager");
	}

	public static void loadingOn(){
		loading_Static.active=true;
	}

	public static void loadingOff(){
		loading_Static.active=false;
	}

	/// <summary>
	/// Restarts only when a different clip is set, so repeated calls leave the current track
	/// playing.
	/// </summary>
	public static void playZik1(){
		if(musiqueSource_S.clip!=zik1_S)
		{
			
			musiqueSource_S.Stop();
			musiqueSource_S.clip =zik1_S;
			musiqueSource_S.Play();
		}
	}
	
	public static void playZik2(){
		if(musiqueSource_S.clip!=zik2_S)
		{
		
			musiqueSource_S.Stop();
			musiqueSource_S.clip =zik2_S;
			musiqueSource_S.Play();
		}
	}
	
	public static void stopZik(){
		musiqueSource_S.Stop();
	}

}
