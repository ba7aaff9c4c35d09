/*
 * Exposes an inspector-set array of preview segments, each holding start, end and target objects
 * plus a time, through a static field assigned in Awake.
 */
using UnityEngine;

[System.Serializable]
public class previewPoint{
	public	GameObject startPos;
	public	GameObject endPos;
	public	GameObject targetPoint;
	public	float processTime;
}



[System.Serializable]
public class trackPreview : MonoBehaviour {
	public	previewPoint[] previewArray;
	
	public	static	previewPoint[] previewPointsArray;
	
	public void Awake ()
	{
		previewPointsArray = previewArray;
	}

}
