/*
 * Serializable holder of an RGB colour as three integer channels.
 */
using UnityEngine;

[System.Serializable]
public class InputColour
{
	public int Red;
	public int Green;
	public int Blue;
	
	public InputColour()
	{
		
	}
	
	public InputColour(int r, int g, int b)
	{
		Red = r;
		Green = g;
		Blue = b;
	}
}
