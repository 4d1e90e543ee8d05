/*
 * Stores which of nine screen anchors a HUD element uses, numbered row by row from upper left.
 */
using UnityEngine;

public class HUD_Placement : MonoBehaviour 
{
	public enum Anchor 
	{
	    UPPER_LEFT		= 0, 
	    UPPER_CENTER	= 1, 
	    UPPER_RIGHT		= 2,
	    MIDDLE_LEFT		= 3, 
	    MIDDLE_CENTER	= 4, 
	    MIDDLE_RIGHT	= 5,
	    BOTTOM_LEFT		= 6, 
	    BOTTOM_CENTER	= 7, 
	    BOTTOM_RIGHT	= 8
	}

	public Anchor anchor;
};
