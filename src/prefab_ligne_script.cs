/*
 * Fills one results row with a rank, a player name and a time, formatted as minutes, two-digit
 * seconds and three-digit milliseconds.
 */
using UnityEngine;

[System.Serializable]
public class prefab_ligne_script : MonoBehaviour {

	public	SpriteText playerRank;
	public	SpriteText playerName;
	public	SpriteText playerTime;
	
	private	int milliSec;
	private	int second;
	private	int minute;
	
	private	string minuteText = string.Empty;
	private	string secondText = string.Empty;
	private	string milliSecText = string.Empty;
	
	public void fill(int num, string pName, float pTime)
	{
		playerRank.Text = num.ToString();
		playerName.Text = pName;
		
		// For example, pTime 75.25 gives milliSec 250, minute 1 and second 15, which displays as
		// "1'15''250".
		milliSec = (int)Mathf.Floor((pTime - Mathf.Floor(pTime))*1000);
			
		minute = (int)Mathf.Floor(Mathf.Floor(pTime)/60);
		second = (int)(Mathf.Floor(pTime)-minute*60);
		
		
		
		// Unlike the HUD, minutes here are not zero-padded and the text has no spaces.
		minuteText = minute.ToString();
		secondText = second.ToString();
		if(secondText.Length==1)		secondText = "0"+secondText;	
		
		milliSecText = milliSec.ToString();
		if(milliSecText.Length==1)			milliSecText = "00"+milliSecText;
		else if(milliSecText.Length==2)		milliSecText =  "0"+milliSecText;
		
		playerTime.Text = minuteText +"'"+ secondText+"''"+ milliSecText;
	}
}
