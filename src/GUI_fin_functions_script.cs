/*
 * Drives the end-of-race screen: on start it orders the trucks by total time, fills the result
 * table and highlights the player's place. In championship mode (gameMode 3), next() awards
 * rewardTab points by that order, adds them to the totals kept in scene_manager_script.playersPts,
 * and shows the standings re-sorted by points; restart() takes this race's points back out before
 * replaying. The mail panel collects an address through OnGUI. validMail checks its shape, and if
 * it passes, the address is saved and sendScore uploads the score, with status shown in log for
 * three seconds.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class GUI_fin_functions_script : MonoBehaviour {

	bool toggleSub;
	int rank = 5;

	public SpriteText msg;
	public SpriteText trackNum;

	public GameObject menuClassement;
	public GameObject menuChampionnat;
	public GameObject menuMail;
	public UITextField txtFld;
	public SpriteText log;

	public GameObject[] tabSel;
	public SpriteText[] msgTab;
	
	Array tab1 = new Array();
	Array tabP = new Array();

	/// <summary>
	/// Points by finishing place: rewardTab[0] goes to the fastest truck, so it needs one entry for
	/// each truck in tab1.
	/// </summary>
	public int[] rewardTab;

	public AudioSource musiqueSource;

	string textt = string.Empty;


	/// <summary>
	/// Drawn only while the mail panel is active; the typed text, capped at 70 characters, is what
	/// validMail checks.
	/// </summary>
	void  OnGUI (){
		if(menuMail.active)
			textt = GUI.TextField(new Rect(520, 203, 265, 20), textt, 70);
			
	}

	public void Awake(){

		musiqueSource.volume = 1 * scene_manager_script.volumeGeneral;

		scene_manager_script.playZik1();
		
		msg.Text = "Welcome - " + scene_manager_script.player_name;
		trackNum.Text = scene_manager_script.champTrack + "/3" ;
		menuChampionnat.SetActiveRecursively(false);
		menuMail.SetActiveRecursively(false);
		
		selectRank(scene_manager_script.pos);
		
		// setTabPerTime removes entries from the array it is given, so
		// scene_manager_script.truckTab is empty once tab1 is built.
		tab1 = setTabPerTime(scene_manager_script.truckTab);
		fillTab(tab1);
		

	}

	public void Update(){
		musiqueSource.volume = 1 * scene_manager_script.volumeGeneral;
	}
	
	public void home(){
		
		if(scene_manager_script.plateforme == 0)
			Application.LoadLevel("GUI_menu 1");
		else 
			Application.LoadLevel("GUI_menu 2");
	}

	public void restart(){
		
		// The championship panel is only shown after next() has added this race's points, so they
		// are subtracted before the race is replayed.
		if(menuChampionnat.active == true){
			truckClass truck = null;
			for(int i = 0; i < game_manager_script.truckArray.Length; i++){
				truck = game_manager_script.truckArray[i];
				truck.totalPoints = truck.totalPoints - truck.points;
				scene_manager_script.playersPts[i] = truck.totalPoints;
			}
		}
		
		scene_manager_script.restart();
	}


	public void submit(){
		toggleSub = !toggleSub;
		
		if(toggleSub){
			menuMail.SetActiveRecursively(true);
			if(PlayerPrefs.HasKey("email"))
				textt = txtFld.Text = PlayerPrefs.GetString("email");
		}
		else 
			menuMail.SetActiveRecursively(false);
		
	}

	public void next(){
		if(scene_manager_script.gameMode == 3){
			menuChampionnat.SetActiveRecursively(true);
			menuClassement.SetActiveRecursively(false);
			menuMail.SetActiveRecursively(false);

			// give points
			int i;
			truckClass truck;
			// tab1 is in time order, so the i-th fastest truck gets rewardTab[i]; the stored
			// playersPts totals are then added and written back for the next race.
			for(i = 0; i < tab1.length; i++){
				truck = (truckClass)tab1[i];
				truck.points = rewardTab[i];
				truck.totalPoints = truck.totalPoints + rewardTab[i];
				
			}

			// give total points
			for(int j = 0; j < game_manager_script.truckArray.Length; j++){
				truck = game_manager_script.truckArray[j];
				truck.totalPoints = truck.totalPoints + (int)scene_manager_script.playersPts[j];
				scene_manager_script.playersPts[j] = truck.totalPoints;

			}

			// sort in tab
			tabP = setTabPerPoint(game_manager_script.truckArray);
			fillTab2(tabP);

			selectRank(getRank(tabP));

		}
		else
			home();
	}

	public void next2(){

		// champTrack runs from 1 to 3; after the third race the menu is loaded instead of another
		// track.
		if(scene_manager_script.champTrack == 3)
			home();
		else {
			scene_manager_script.champTrack++;
			scene_manager_script.restart();
		}
	}

	public void validMail(){
		bool test = false;
		string[] temp = textt.Split('@');
		if(temp.Length == 2){
			string[] temp2 = temp[1].Split('.');
			if(temp2.Length >= 2){
				if(temp[0].Length >= 2 && temp2[0].Length >= 2 && temp2[temp2.Length - 1].Length >= 2)
					test = true;
				else
					test = false;
			}
			else
				test = false;
		}
		else 
			test = false;
		
		if(!test){
			log.active = true;
			log.Text = "invalid email.";
			Invoke ("hideLog",3f);
		} 
		else {
			PlayerPrefs.SetString("email", textt);
			StartCoroutine(sendScore());
		}
		
	}

	public void decoName(){
		PlayerPrefs.DeleteKey("Player Name");
		PlayerPrefs.DeleteKey("email");
		scene_manager_script.player_name = string.Empty;
		home();
	}

	public System.Collections.IEnumerator sendScore() {

		// Builds the query string with the player name escaped, escapes the whole string again,
		// encodes it as ASCII bytes and then Base64, and sends it as the single chaine parameter.
		string clef = System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(WWW.EscapeURL("email=" + PlayerPrefs.GetString("email") + "&scoreid=" + scene_manager_script.track + "&score=" + scene_manager_script.score  + "&pseudo=" + WWW.EscapeURL(scene_manager_script.player_name) )));

		log.active = true;
		log.Text = "submitting score ...";

		WWW download = new WWW(scene_manager_script.scoreServer + "/apis/scores.php?action=savescore&chaine=" + clef);

		yield return download;
		
		if (download.error != null){
			log.Text = "submit fail.";
			Invoke("hideLog",3f);
		}
		else {
			log.Text = "score successfully sent.";
			Invoke("hideLog",3f);
			toggleSub = false;
			menuMail.SetActiveRecursively(false);
		}
	
	}

	public int getRank (Array t){
		int i = 0;

		truckClass truck = (truckClass)tabP[i];
		while(truck.Name != scene_manager_script.player_name){
			i++;
			truck = (truckClass)tabP[i];
		}
			
		return (i+1);
	}

	/// <summary>
	/// Selection sort by totalTime, fastest first: each pass moves the smallest remaining time to
	/// the new array and removes it from the input. The strict comparison keeps the earlier truck
	/// on ties, so times 90, 80, 80 come out as positions 1, 2, 0.
	/// </summary>
	public Array setTabPerTime(Array tab){

		var i = 0;
		var quickest = 0;
		var quicktime = 0.0f;
		var tabLenght = 0;

		Array t = tab;
		Array t2 = new Array();

		truckClass truck = null;


		tabLenght = t.length;
	
		for(var j = 0; j < tabLenght; j++){
			truck = (truckClass)t[0];
			quicktime = truck.totalTime;
			
			quickest = 0;
			for(i = 0; i < t.length; i++){
				truck = (truckClass)t[i];
				if(quicktime > truck.totalTime){
					quicktime = truck.totalTime;
					quickest = i;
				}
			}
			
			t2.Push(t[quickest]);
			t.RemoveAt(quickest);
		}
		
		return t2;

	}

	/// <summary>
	/// Same selection sort by totalPoints, highest first, with the earlier entry winning ties; it
	/// also removes entries from the array passed in.
	/// </summary>
	public Array setTabPerPoint(Array tab){

		int i = 0;
		int quickest = 0;
		int quicktime = 0;
		int tabLenght = 0;

		Array t = tab;
		Array t2 = new Array();
		
		truckClass truck = null;
		
	
		tabLenght = t.length;

		for(int j = 0; j < tabLenght; j++){
			truck = (truckClass)t[0];
			quicktime = truck.totalPoints;
			
			quickest = 0;
			for(i = 0; i < t.length; i++){
				truck = (truckClass)t[i];
				if(quicktime < truck.totalPoints){
					quicktime = truck.totalPoints;
					quickest = i;
				}
			}
			
			t2.Push(t[quickest]);
			t.RemoveAt(quickest);
		}
		
		return t2;

	}
	

	/// <summary>
	/// Each truck fills three consecutive msgTab labels, so msgTab needs three labels per truck.
	/// </summary>
	public void fillTab (Array tab){
		

		int i = 0;
		
		foreach(truckClass truck in tab){
			msgTab[i].Text = truck.Name;
			i++;
			msgTab[i].Text = transformInTime(truck.bestLap);
			i++;
			msgTab[i].Text = transformInTime(truck.totalTime);
			i++;
		}
		
	}

	public void fillTab2 (Array tab){
		
		
		int i = 0;
		
		foreach(truckClass truck in tab){
			msgTab[i].Text = truck.Name;
			i++;
			msgTab[i].Text = truck.totalPoints.ToString();
			i++;
			msgTab[i].Text = truck.points.ToString();
			i++;
		}
		
	}

	public void selectRank (int i){
		
		for(int j = 0 ; j < tabSel.Length; j++)
		{
			if(j == i-1)
				tabSel[j].active = true;
			else
				tabSel[j].active = false;
		}
	}

	/// <summary>
	/// Formats seconds as two-digit minutes, two-digit seconds and three-digit milliseconds; 75.5
	/// gives 01' 15'' 500. Values of 3000 or more show ---, which keeps minutes at two digits.
	/// </summary>
	public string transformInTime(float t){
		int millis = 0;
		int seconds = 0;
		int minutes = 0;

		string minuteText = string.Empty;
		string secondText = string.Empty;
		string milliSecText = string.Empty;
		
		string returnTime = string.Empty;
		
		if (t < 3000){
			
			millis =  (int)Mathf.Floor((t-Mathf.Floor(t))*1000);
			minutes = (int)Mathf.Floor(Mathf.Floor(t)/60);
			seconds = (int)(Mathf.Floor(t) - (minutes*60));
			
			minuteText = minutes.ToString();
			
			if(minuteText.Length == 1)
				minuteText = "0" + minuteText;
			
			secondText = seconds.ToString();
			
			if(secondText.Length == 1)
				secondText = "0" + secondText;
			
			milliSecText = millis.ToString();
			
			if(milliSecText.Length == 1) 
				milliSecText = "00" + milliSecText; 
			else if(milliSecText.Length == 2) 
				milliSecText = "0" + milliSecText; 
			
			returnTime = minuteText + "' " + secondText + "'' " + milliSecText;
	
		}
		else 
			returnTime = "---";

		return returnTime;

	}




	public void hideLog(){
		log.active = false;
	}

}
