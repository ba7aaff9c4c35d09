// Stand-ins for two helper scripts the game's trucks call: Skidmarks (a ring of tyre marks) and
// Mathfx (easing functions, from their names: sine and parabolic easing).
using UnityEngine;

public class Skidmarks : MonoBehaviour
{
	public int maxMarks = 256;

	public struct Mark
	{
		public Vector3 pos, normal;
		public float intensity, width;
		public int lastIndex;
	}

	public Mark[] marks;
	public int count;

	/// <summary>Keeps the mark in a ring and returns its index; lastIndex links it to the mark before (-1: none).</summary>
	public int AddSkidMark(Vector3 pos, Vector3 normal, float intensity, int lastIndex, float width)
	{
		if (marks == null) marks = new Mark[maxMarks];
		int index = count++ % maxMarks;
		marks[index] = new Mark { pos = pos, normal = normal, intensity = Mathf.Clamp01(intensity), width = width, lastIndex = lastIndex };
		return index;
	}
}

public static class Mathfx
{
	public static float Lerp(float start, float end, float value) => (1 - value) * start + value * end;
	public static float Sinerp(float start, float end, float value) => Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
	public static float Parerp(float start, float end, float value) => Mathf.Lerp(start, end, value * value);
}
