/*
 * Every delayer seconds, moves three packed sprites left by a step and wraps any sprite that has
 * passed -600 back by 3000. Together the three sprites form a looping scrolling strip.
 */
using UnityEngine;

[System.Serializable]
public class scroll_script : MonoBehaviour {
		
	public	float delayer;
	public	int move;
	
	
	public	GameObject spt1;
	public	int posX_1;
	public	int posY_1;
	public	float posZ_1;
	
	public	GameObject spt2;
	public	int posX_2;
	public	int posY_2;
	public	float posZ_2;
	
	public	GameObject spt3;
	public	int posX_3;
	public	int posY_3;
	public	float posZ_3;
	
	
	
	private	PackedSprite sprite1;
	private	PackedSprite sprite2;
	private	PackedSprite sprite3;
	
	private	float x_1;
	private	float x_2;
	private	float x_3;
	
	private	float next = 0.0f;
	
	private	float screenWidth;
	private	float screenHeight;	
	
	public void Start()
	{
	// Both divisors are fixed at 1, so every division by them leaves pixel values unchanged.
	screenWidth = 1;
	screenHeight = 1;
	
	sprite1 = spt1.GetComponent<PackedSprite>();
	sprite2 = spt2.GetComponent<PackedSprite>();
	sprite3 = spt3.GetComponent<PackedSprite>();
	
	x_1 = posX_1/screenWidth;
	x_2 = posX_2/screenWidth;
	x_3 = posX_3/screenWidth;
	
	next = Time.time +delayer;
	}

	
	public void Update () 
	{
		
		if(Time.time >= next)
		{
		// Advancing next from its previous value rather than from Time.time lets a late frame be
		// followed by catch-up steps on the following frames.
		next += delayer;
				
		// Scaled by the time a step stands for, so scroll speed is per second regardless of frame
		// rate.
		float speed = (move/screenWidth)*Mathf.Max(delayer, Time.deltaTime);
		x_1 -= speed;
		x_2 -= speed;
		x_3 -= speed;
		
		
		// Wrapping adds 3000, so x -601 becomes 2399. Because of the else-if chain, at most one
		// sprite wraps per step.
		if(x_1 <= -600/screenWidth)		x_1+=(3000/screenWidth)	;
		else if(x_2 <= -600/screenWidth)		x_2+=(3000/screenWidth)	;
		else if(x_3 <= -600/screenWidth)		x_3+=(3000/screenWidth)	;
		
		// FloorToInt rounds toward negative infinity, so fractional positions snap consistently on
		// either side of zero.
		sprite1.PositionOnScreen(Mathf.FloorToInt(x_1) ,(int)(posY_1/screenHeight), posZ_1);
		sprite2.PositionOnScreen(Mathf.FloorToInt(x_2) ,(int)(posY_2/screenHeight), posZ_2);
		sprite3.PositionOnScreen(Mathf.FloorToInt(x_3) ,(int)(posY_3/screenHeight), posZ_3);
		}
	}
}
