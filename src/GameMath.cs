using UnityEngine;

public class GameMath : MonoBehaviour {

	public static float GetSlope(float x1, float y1, float x2, float y2){
		// Equal x values divide by zero, which gives an infinite slope or NaN.
		return (y2 - y1) / (x2 - x1);
	}

	public static float GetAngleOfLine(float x1, float y1, float x2, float y2){
		float slope = GetSlope (x1, y1, x2, y2);
		// Atan gives only -90..90 degrees, so lines pointing left and right come out with the same
		// angle.
		return Mathf.Atan (slope) * Mathf.Rad2Deg;
	}

	public static float GetDistance(float x1, float y1, float x2, float y2){
		return Mathf.Sqrt ((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
	}

	public static float GetXDirectionalForceType(float x1, float y1, float x2, float y2){
		if (x1 > x2) {
			return -1;
		}
		return 1;
	}

	public static float GetYDirectionalForceType(float x1, float y1, float x2, float y2){
		if (y1 > y2) {
			return -1;
		}
		return 1;
	}

	//Find the point of intersection between the lines p1 --> p2 and p3 --> p4.
 	public static Vector2 intersection(float x1, float y1, float x2, float y2,
		float x3, float y3, float x4, float y4) {
		
		float d = (x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4);
		// If d is zero, there is no intersection
		if (d == 0) return Vector2.zero;
		
		// Get the x and y
		float pre = (x1*y2 - y1*x2), post = (x3*y4 - y3*x4);

		// Solves the two line equations by Cramer's rule, with d as the shared determinant.
		float x = (pre * (x3 - x4) - (x1 - x2) * post) / d;
		float y = (pre * (y3 - y4) - (y1 - y2) * post) / d;
		Vector2 point = new Vector2(x, y);
		
		// Check if the x and y coordinates are within both lines
		if ( x < Mathf.Min(x1, x2) || x > Mathf.Max(x1, x2)) return Vector2.zero;
		if ( x < Mathf.Min(x3, x4) || x > Mathf.Max(x3, x4)) return Vector2.zero;
		if ( y < Mathf.Min(y1, y2) || y > Mathf.Max(y1, y2)) return Vector2.zero;
		if ( y < Mathf.Min(y3, y4) || y > Mathf.Max(y3, y4)) return Vector2.zero;
		
		// Return the point of intersection
		return point;
	}

	/// <summary>
	/// Determines the location at which a line segment intersects a line (if at all), and returns a vector 
	/// defining the point of intersection (returns <c>Vector2.zero</c> if no intersection occurs).
	/// </summary>
	/// <returns>
	/// A vector defining the point of intersection if the line segment intersects the line; <c>Vector2.zero</c> if no intersection occurs.
	/// </returns>
	public static Vector2 LineSegmentToLineIntersection(Vector2 vertex1, Vector2 vertex2, Vector2 vertex3, Vector2 vertex4)
	{
		// Vector2.zero also means no intersection, so a real crossing at the origin cannot be told
		// apart from a miss.
		Vector2 intersection = Vector2.zero;
		float detR = 0;
		float detS = 0;
		// Only r is bounded, so vertex1->vertex2 is treated as the segment and vertex3->vertex4 as
		// an infinite line.
		if(PrivateLineToLineIntersection(vertex1, vertex2, vertex3, vertex4, ref detR, ref detS) && detR >= 0 && detR <= 1)
			intersection = vertex1 + (vertex2 - vertex1) * detR;
		return intersection;
	}
	
	/// <summary>
	/// Determines the location at which a line segment intersects a ray (if at all).
	/// </summary>
	/// <returns>
	/// An <c>IntersectionObject</c> holding the point of intersection if one exists; otherwise an empty one.
	/// </returns>
	public static IntersectionObject LineSegmentToRayIntersection(Vector2 vertex1, Vector2 vertex2, Vector2 vertex3, Vector2 vertex4)
	{
		// Swaps the argument pairs so the ray comes first, as RayToLineSegmentIntersection
		// expects.
		return RayToLineSegmentIntersection(vertex3, vertex4, vertex1, vertex2);
	}
	
	/// <summary>
	/// Determines the location at which a ray intersects a line segment (if at all).
	/// </summary>
	/// <returns>
	/// An <c>IntersectionObject</c> holding the point of intersection if one exists; otherwise an empty one.
	/// </returns>
	public static IntersectionObject RayToLineSegmentIntersection(Vector2 vertex1, Vector2 vertex2, Vector2 vertex3, Vector2 vertex4)
	{
		IntersectionObject intersections = new IntersectionObject();
		float detR = 0;
		float detS = 0;
		// The first pair is the ray: only r >= 0 is needed, with no upper bound, while the segment
		// needs s in 0..1.
		if(PrivateLineToLineIntersection(vertex1, vertex2, vertex3, vertex4, ref detR, ref detS) && detR >= 0 && detS >= 0 && detS <= 1)
			intersections.InsertSolution(vertex1 + (vertex2 - vertex1) * detR);
		return intersections;
	}
	
	/// <summary>
	/// Determines whether the line through vertex1 and vertex2 crosses the line through vertex3 and vertex4, and if so
	/// sets <paramref name="r"/> and <paramref name="s"/> to the crossing's position along each line.
	/// </summary>
	/// <returns>
	/// <c>true</c> if the lines cross; <c>false</c> if they are parallel, in which case <paramref name="r"/> and <paramref name="s"/> are left unchanged.
	/// </returns>
	public static bool PrivateLineToLineIntersection(Vector2 vertex1, Vector2 vertex2, Vector2 vertex3, Vector2 vertex4, ref float r, ref float s)
	{
		float det;
		Vector2 ab = vertex2 - vertex1, cd = vertex4 - vertex3;
		
		// Rejects parallel lines by comparing slopes; with a vertical line x is zero, so the slope
		// is infinity or NaN, and NaN never equals anything, so the later det check still decides.
		if(ab.y / ab.x != cd.y / cd.x)
		{
			det = ab.x * cd.y - ab.y * cd.x;
			if(det != 0)
			{
				Vector2 ac = vertex1 - vertex3;
				// r is the crossing's position along vertex1->vertex2 (0 at vertex1, 1 at
				// vertex2); s is the same along vertex3->vertex4. Example: (0,0)->(2,0) against
				// (1,-1)->(1,1) gives r = 0.5, s = 0.5.
				r = (ac.y * cd.x - ac.x * cd.y) / det;
				s = (ac.y * ab.x - ac.x * ab.y) / det;
				return true;
			}
		}
		return false;
	}
}
