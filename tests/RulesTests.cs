/*
 * Checks LevelManager's default pen and level tables, their round trip through the save methods
 * and flashLevelManager, and the values that survive Play.Restart through player prefs. Then
 * checks GameMath's slope, angle, distance and direction signs and its segment, ray and line
 * intersections, where Vector2.zero or an empty point list stands for no hit.
 */
using UnityEngine;
using Xunit;

public class LevelManagerTests
{
	[Fact]
	public void DefaultListsWhenNothingIsSavedAndLookUps()
	{
		Play.Start();
		Assert.Equal(10, Play.Levels.PenList.Count);
		Assert.Equal(50, Play.Levels.LevelList.Count);
		Level first = Play.Levels.GetLevelById(1);
		Assert.Equal(new[] { 500f, 300f, 200f, 100f }, new[] { first.WinCoin, first.TweentySecBonus, first.FourtySecBonus, first.SixtySecBonus });
		Assert.Equal(5000, Play.Levels.GetPenById(3).Price);
		Pen cpu = Play.Levels.GetCustomizedPenByLevel(12);
		// Level 12's computer pen is Pen_7 with its own mass and speed, the level's id, unlocked
		// and at no price.
		Assert.Equal(new object[] { 7, "Pen_7", 3.1f, 2.55f, 12, false, 0f }, new object[] { cpu.Id, cpu.Name, cpu.Mass, cpu.Speed, cpu.LevelId, cpu.IsLocked, cpu.Price });
	}

	[Fact]
	public void SavedListsAreReadBack()
	{
		Play.Start();
		Play.Levels.PenList[0].Name = "Saved pen";
		Play.Levels.LevelList[0].Mass = 9;
		Assert.True(Play.Levels.SavePens());
		Assert.True(Play.Levels.SaveLevels());
		// Dropping the instance makes the next getInstance read the saved files back.
		LevelManager.flashLevelManager();
		Assert.Equal("Saved pen", Play.Levels.PenList[0].Name);
		Assert.Equal(9, Play.Levels.LevelList[0].Mass);
	}

	[Fact]
	public void HighestLevelPurchasedPensAndCoinsAreKeptInPlayerPrefs()
	{
		Play.Start();
		Assert.Equal(1, Play.Levels.HighestLevel);
		Assert.Equal("0", Play.Levels.PurchagedPens);
		Play.Levels.HighestLevel = 6;
		Play.Levels.PurchagedPens = "3";
		// Setting PurchagedPens appends: "0", then "3", then "5" gives "0,3,5".
		Play.Levels.PurchagedPens = "5";
		Play.Levels.CurrentCoin = 250;
		// Restart keeps the data folder, so the values must come back from disk.
		Play.Restart();
		Assert.Equal(6, Play.Levels.HighestLevel);
		Assert.Equal("0,3,5", Play.Levels.PurchagedPens);
		Assert.Equal(250, Play.Levels.CurrentCoin);
	}
}

public class GameMathTests
{
	[Fact]
	public void SlopeAngleDistanceAndDirectionSigns()
	{
		Assert.Equal(2, GameMath.GetSlope(0, 0, 2, 4));
		Assert.Equal(45, GameMath.GetAngleOfLine(0, 0, 1, 1), 3);
		// The line to (-1, -1) also gives 45, so the angle does not carry direction; the
		// directional functions below give the signs.
		Assert.Equal(45, GameMath.GetAngleOfLine(0, 0, -1, -1), 3);
		Assert.Equal(5, GameMath.GetDistance(0, 0, 3, 4));
		// -1 when the second x is smaller than the first, 1 when it is larger.
		Assert.Equal(-1, GameMath.GetXDirectionalForceType(2, 0, 1, 0));
		Assert.Equal(1, GameMath.GetXDirectionalForceType(1, 0, 2, 0));
		Assert.Equal(-1, GameMath.GetYDirectionalForceType(0, 2, 0, 1));
		Assert.Equal(1, GameMath.GetYDirectionalForceType(0, 1, 0, 2));
	}

	[Fact]
	public void SegmentIntersectionMissesOutsideTheSegmentsAndOnParallels()
	{
		Assert.Equal(new Vector2(1, 1), GameMath.intersection(0, 0, 2, 2, 0, 2, 2, 0));
		// The lines y = x and y = 3 - x cross at (1.5, 1.5), beyond both segments.
		Assert.Equal(Vector2.zero, GameMath.intersection(0, 0, 1, 1, 3, 0, 4, -1));
		Assert.Equal(Vector2.zero, GameMath.intersection(0, 0, 2, 0, 0, 1, 2, 1));
		// The lines cross at (1, 5), outside the first segment, which runs only from y 0 to 1.
		Assert.Equal(Vector2.zero, GameMath.intersection(1, 0, 1, 1, 0, 5, 2, 5));
	}

	[Fact]
	public void SegmentToLineBoundsOnlyTheSegment()
	{
		Vector2 a = new Vector2(0, 0), b = new Vector2(2, 0);
		Assert.Equal(new Vector2(1, 0), GameMath.LineSegmentToLineIntersection(a, b, new Vector2(1, 5), new Vector2(1, 6)));
		// The line x = 3 meets the segment's line at (3, 0), past its end at (2, 0).
		Assert.Equal(Vector2.zero, GameMath.LineSegmentToLineIntersection(a, b, new Vector2(3, 5), new Vector2(3, 6)));
	}

	[Fact]
	public void RayMeetsASegmentOnlyAheadOfIt()
	{
		Vector2 segmentStart = new Vector2(3, -1), segmentEnd = new Vector2(3, 1);
		IntersectionObject hit = GameMath.RayToLineSegmentIntersection(new Vector2(0, 0), new Vector2(1, 0), segmentStart, segmentEnd);
		Assert.Equal(new[] { new Vector2(3, 0) }, hit.points);
		Assert.Empty(GameMath.RayToLineSegmentIntersection(new Vector2(0, 0), new Vector2(-1, 0), segmentStart, segmentEnd).points);
		// This horizontal ray meets x = 3 at (3, 2), outside the segment's y range of -1 to 1.
		Assert.Empty(GameMath.RayToLineSegmentIntersection(new Vector2(0, 2), new Vector2(1, 2), segmentStart, segmentEnd).points);
		Assert.Equal(new[] { new Vector2(3, 0) }, GameMath.LineSegmentToRayIntersection(segmentStart, segmentEnd, new Vector2(0, 0), new Vector2(1, 0)).points);
	}

	[Fact]
	public void LinesCrossAtTheirFractionsAndParallelsLeaveThemUnchanged()
	{
		float r = -7, s = -7;
		Assert.True(GameMath.PrivateLineToLineIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(1, -1), new Vector2(1, 1), ref r, ref s));
		// r is the fraction along the first line (1 of 2) and s along the second (from y -1 to 0
		// of a span of 2), both 0.5.
		Assert.Equal(new[] { 0.5f, 0.5f }, new[] { r, s });
		r = s = -7;
		Assert.False(GameMath.PrivateLineToLineIntersection(new Vector2(0, 0), new Vector2(2, 0), new Vector2(0, 1), new Vector2(2, 1), ref r, ref s));
		Assert.False(GameMath.PrivateLineToLineIntersection(new Vector2(0, 0), new Vector2(0, 2), new Vector2(1, 0), new Vector2(1, 3), ref r, ref s));
		// Neither parallel case wrote r or s, so both still hold -7.
		Assert.Equal(new[] { -7f, -7f }, new[] { r, s });
	}
}
