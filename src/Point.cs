/*
 * A pair of short coordinates; AdminView allocates four of them in _Corners.
 */
using UnityEngine;

public struct Point
{
	public short X;
	public short Y;

	//Constructor
	public Point(short x, short y)
	{
		X = x;
		Y = y;
	}
}
