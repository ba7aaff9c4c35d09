/*
 * In Awake, uses textureMini on screens up to 490 px wide, stretches the texture over the screen
 * and publishes it through the static loading field. It then loads the scene_manager scene
 * additively. hide makes the texture transparent.
 */
using UnityEngine;

[System.Serializable]
public class preload_script : MonoBehaviour {
	
	public GUITexture loading_S;
	
	public static GUITexture	loading;
	
	public	Texture2D textureMini;
	
	
	public void Awake () 
	{
		if(Screen.width<=490)	loading_S.texture = textureMini;
		
		loading = loading_S;
		
		// Offsetting by minus half the screen centres a full-screen rect on the texture's anchor.
		loading_S.pixelInset = new Rect((0-Screen.width)/2,(0-Screen.height)/2, Screen.width, Screen.height);
		Application.LoadLevelAdditive("scene_manager");
	}
	
	
	/// <summary>
	/// Depends on Awake having assigned loading.
	/// </summary>
	public	static	void hide ()
	{
		loading.color = Color.clear;
	}
}
