using UnityEngine;

/// <summary>
/// One leaderboard row holding rank, name and a formatted time.
/// </summary>
[System.Serializable]
public class prefab_ligne_script : MonoBehaviour {

	public	SpriteText playerRank;
	public	SpriteText playerName;
	public	SpriteText playerTime;
	
	private	int milliSec;
	private	int second;
	private	int minute;
	
	private	string string1 = string.Empty;
	private	string string2 = string.Empty;
	private	string string3 = string.Empty;
	
	public void fill(int num, string pName, float pTime)
	{
		playerRank.Text = num.ToString();
		playerName.Text = pName;
		
		milliSec = (int)Mathf.Floor((pTime - Mathf.Floor(pTime))*1000);
			
		// Minutes are not padded, unlike the HUD, so 75.4321 s reads 1'15''432.
		minute = (int)Mathf.Floor(Mathf.Floor(pTime)/60);
		second = (int)(Mathf.Floor(pTime)-minute*60);
		
		
		
		string1 = minute.ToString();
		string2 = second.ToString();
		if(string2.Length==1)		string2 = "0"+string2;	
		
		string3 = milliSec.ToString();
		// Milliseconds padded to three digits, e.g. 5 becomes 005.
		if(string3.Length==1)			string3 = "00"+string3;
		else if(string3.Length==2)		string3 =  "0"+string3;
		
		playerTime.Text = string1 +"'"+ string2+"''"+ string3;
	}
}
