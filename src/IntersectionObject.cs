using System.Collections.Generic;
using UnityEngine;

//Holds the points where two lines meet, as GameMath finds them
public class IntersectionObject
{
	public List<Vector2> points = new List<Vector2>();

	public void InsertSolution(Vector2 point)
	{
		points.Add(point);
	}
}
