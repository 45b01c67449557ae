/*
 * These tests check the CyveTix helpers that need no scene: Vector2Ext polygon and ray geometry,
 * bounds and edge chains, string encoding and FileUtility, GameScoreUtility and GameTimeUtility,
 * StoreUtility and ColorPalette. Every class resets EngineHost in its constructor. Classes that
 * touch files point Application.persistentDataPath at a fresh temporary folder and restore the old
 * path in Dispose. The score, time and store utilities keep static state across tests, so Dispose
 * and the constructors put back their limits, mode, listeners, events and selected store. The
 * shared "Engine" collection stops these classes from running in parallel with each other and with
 * the audio tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using CyveTix.Extensions;
using CyveTix.Game.Asset;
using CyveTix.Game.Utility;
using CyveTix.Math;
using UnityEngine;
using Xunit;
using Store = CyveTix.Game.Utility.StoreUtility.Store;

// Jobs needing only the build: geometry, encoding, files, score, time, stores, palette.
namespace CoreTests;

static class Core
{
    public static Vector2 V(float x, float y) { return new Vector2(x, y); }

    /// <summary>
    /// The check uses the length of the difference, so both components together must lie within
    /// 1e-4. The failure message shows both vectors.
    /// </summary>
    public static void Near(Vector2 expected, Vector2 actual)
    {
        Assert.True((expected - actual).magnitude < 1e-4f, "expected " + expected + ", got " + actual);
    }

}

[Collection("Engine")]
public class GeometryTests
{
    static Vector2 V(float x, float y) { return Core.V(x, y); }
    /// <summary>
    /// The same unit square is listed both ways: Ccw runs counter-clockwise with y up, and Cw is
    /// that order reversed, starting at (0,1).
    /// </summary>
    static readonly Vector2[] Ccw = { V(0, 0), V(1, 0), V(1, 1), V(0, 1) }, Cw = { V(0, 1), V(1, 1), V(1, 0), V(0, 0) };

    public GeometryTests() { EngineHost.Reset(); }

    [Fact]
    public void SegmentsCrossAtTheirMeetingPoint()
    {
        // The crossing point (1,0) lies a quarter of the way along (0,0)-(4,0) and half way along
        // (1,-1)-(1,1), which gives u0 = 0.25 and u1 = 0.5.
        Assert.True(Vector2Ext.CrossPoint(V(0, 0), V(4, 0), V(1, -1), V(1, 1), out Vector2 p));
        Core.Near(V(1, 0), p);
        Assert.True(Vector2Ext.CrossPointWithFactors(V(0, 0), V(4, 0), V(1, -1), V(1, 1), out p, out float u0, out float u1));
        Core.Near(V(1, 0), p);
        Assert.Equal(0.25f, u0, 4);
        Assert.Equal(0.5f, u1, 4);
        Assert.True(Vector2Ext.Intersect(V(0, 0), V(4, 0), V(1, -1), V(1, 1)));
    }

    // v0 is (0,0)-(4,0): an endpoint touch counts except for the strict factor test;
    // collinear overlap (parallel) and a miss count for none.
    [Theory]
    [InlineData(4, 0, 4, 3, true, false)]
    [InlineData(2, 0, 6, 0, false, false)]
    [InlineData(5, -1, 5, 1, false, false)]
    public void SegmentEndsAndParallelsFollowEachTestsBounds(float x0, float y0, float x1, float y1, bool inclusive, bool strict)
    {
        // In the first row the second segment starts at (4,0), the end of v0, where u0 = 1. The
        // inclusive tests accept this, and the factor test does not. The row at x = 5 misses
        // because it lies past the end of v0.
        Assert.Equal(inclusive, Vector2Ext.CrossPoint(V(0, 0), V(4, 0), V(x0, y0), V(x1, y1), out _));
        Assert.Equal(inclusive, Vector2Ext.Intersect(V(0, 0), V(4, 0), V(x0, y0), V(x1, y1)));
        Assert.Equal(strict, Vector2Ext.CrossPointWithFactors(V(0, 0), V(4, 0), V(x0, y0), V(x1, y1), out _, out _, out _));
    }

    // Ray from (ox,0) along +x against the segment (2,ay)-(2,by).
    [Theory]
    [InlineData(0, -1, 1, true, true, 2)]
    [InlineData(3, -1, 1, false, false, -1)]
    [InlineData(0, 1, 3, true, false, 2)]
    [InlineData(0, 1, 3, false, true, 2)]
    public void RayMeetsSegmentOrItsLine(float ox, float ay, float by, bool clamp, bool hit, float t)
    {
        Assert.Equal(hit, Vector2Ext.RayIntersect(V(ox, 0), V(1, 0), V(2, ay), V(2, by), out float got, clamp));
        Assert.Equal(t, got, 4);
    }

    /// <summary>
    /// The circle has radius 1 and centre (5, py). For py = 0 the ray enters at 4 and leaves at 6.
    /// For py = 1 it touches at 5, which is reported as both near and far. For py = 2 it misses and
    /// both come back as 0.
    /// </summary>
    [Theory]
    [InlineData(0, true, 4, 6)]
    [InlineData(1, true, 5, 5)]
    [InlineData(2, false, 0, 0)]
    public void RayMeetsCircleAcrossOrTangentOrMisses(float py, bool hit, float tn, float tf)
    {
        Assert.Equal(hit, Vector2Ext.RayIntersect(V(0, 0), V(1, 0), V(5, py), 1, out float n, out float f));
        Assert.Equal(tn, n, 4);
        Assert.Equal(tf, f, 4);
    }

    [Fact]
    public void RayMeetsPlaneOnlyAlongItsNormal()
    {
        // Going +x, the ray from (0,0) reaches the plane at t = 2. The ray from (3,0) going −x
        // against the normal is refused, even though the plane is ahead of it, and t is set to 0.
        Plane2D plane = new Plane2D { p = V(2, 0), n = V(1, 0) };
        Assert.True(Vector2Ext.RayIntersect(V(0, 0), V(1, 0), plane, out float t));
        Assert.Equal(2f, t, 4);
        Assert.False(Vector2Ext.RayIntersect(V(3, 0), V(-1, 0), plane, out t));
        Assert.Equal(0f, t);
    }

    // Left of (0,0)->(1,0) is -1, as IsCCW; a cross within epsilon is on the line.
    [Theory]
    [InlineData(1f, -1, -1)]
    [InlineData(-1f, 1, 1)]
    [InlineData(0f, 0, 0)]
    [InlineData(0.001f, -1, 0)]
    public void PointSideMatchesWinding(float py, int side, int sideWithEpsilon)
    {
        Vector2 a = V(0, 0), b = V(1, 0), p = V(2, py);
        Assert.Equal(side, Vector2Ext.PointSide(a, b, p));
        Assert.Equal(side, Vector2Ext.IsCCW(a, b, p));
        Assert.Equal(sideWithEpsilon, Vector2Ext.PointSide(a, b, p, 0.01f));
        Assert.Equal(side == 0, Vector2Ext.PointOnLine(a, b, p));
    }

    [Fact]
    public void CubicCurveRunsFromTheSecondPointToTheThird()
    {
        Vector2[] line = { V(0, 0), V(1, 0), V(2, 0), V(3, 0) };
        Assert.Equal(V(1, 0), Vector2Ext.CubicInterpolate(line, 0));
        Assert.Equal(V(2, 0), Vector2Ext.CubicInterpolate(line, 1));
    }

    [Fact]
    public void PolygonAreaWindingAndShape()
    {
        Assert.True(Vector2Ext.IsPolygonCCW(Ccw) && !Vector2Ext.IsPolygonCW(Ccw));
        Assert.True(Vector2Ext.IsPolygonCW(Cw) && !Vector2Ext.IsPolygonCCW(Cw));
        // The area is unsigned: the square gives 1 in either winding, and the 4 by 3 right
        // triangle gives 4·3/2 = 6.
        Assert.Equal(1f, Vector2Ext.PolygonArea(Ccw));
        Assert.Equal(1f, Vector2Ext.PolygonArea(Cw));
        Assert.Equal(6f, Vector2Ext.PolygonArea(new[] { V(0, 0), V(4, 0), V(0, 3) }));

        Assert.True(Vector2Ext.IsConvex(Cw));
        // The L shape has a reflex corner at (1,1), so it is concave.
        Assert.True(Vector2Ext.IsConcave(new[] { V(0, 0), V(2, 0), V(2, 1), V(1, 1), V(1, 2), V(0, 2) }));
        // Three collinear points are expected to count both as flat and as convex.
        Vector2[] flat = { V(0, 0), V(1, 1), V(2, 2) };
        Assert.True(Vector2Ext.IsFlat(flat));
        Assert.True(Vector2Ext.IsConvex(flat));
        Assert.False(Vector2Ext.IsFlat(Ccw));

        Assert.True(Vector2Ext.IsSimplex(Ccw));
        // This order joins (0,0)-(1,1) and (1,0)-(0,1), two edges that cross, so the ring fails
        // the test the square passes.
        Assert.False(Vector2Ext.IsSimplex(new[] { V(0, 0), V(1, 1), V(1, 0), V(0, 1) }));
    }

    // A dart pointing +x with its notch at (1,0); the ray from (1.5,0) runs through two vertices.
    [Theory]
    [InlineData(1.5f, 0f, true)]
    [InlineData(0.5f, 0f, false)]
    [InlineData(1.7f, 0.4f, false)]
    [InlineData(1f, 0.4f, true)]
    public void PointInsideConcavePolygon(float x, float y, bool inside)
    {
        // The edges next to x = 1 run at y = 0.5 above and y = 0 from the notch, so (1, 0.4) lies
        // between them and is inside. At x = 1.7 the edge from (2,0) to (0,1) is at y = 0.15, so
        // (1.7, 0.4) is outside. (0.5, 0) sits in the notch.
        Vector2[] dart = { V(0, -1), V(2, 0), V(0, 1), V(1, 0) };
        Assert.Equal(inside, Vector2Ext.IsPointInsidePolygon(dart, V(x, y)));
    }

    [Fact]
    public void PointInsideConvexPolygonEitherWindingBorderIncluded()
    {
        foreach (Vector2[] square in new[] { Ccw, Cw })
        {
            Assert.True(Vector2Ext.IsPointInsideConvexPolygon(square, V(0.5f, 0.5f)));
            // (1, 0.5) lies on the right edge and counts as inside for both windings.
            Assert.True(Vector2Ext.IsPointInsideConvexPolygon(square, V(1, 0.5f)));
            Assert.False(Vector2Ext.IsPointInsideConvexPolygon(square, V(1.5f, 0.5f)));
        }
    }

    /// <summary>
    /// Vector2Ext.Area is summed as absolute values and then halved, so it gives twice the
    /// triangle's area. Each group of three indices is one triangle.
    /// </summary>
    static float TriangleArea(Vector2[] poly, List<int> tris)
    {
        float sum = 0;
        for (int i = 0; i < tris.Count; i += 3)
            sum += Mathf.Abs(Vector2Ext.Area(poly[tris[i]], poly[tris[i + 1]], poly[tris[i + 2]]));
        return sum / 2;
    }

    [Fact]
    public void TriangulateCoversAClockwiseConcavePolygon()
    {
        // The first corner's triangle holds the notch's vertices, so it is no ear.
        Vector2[] c = { V(0, 0), V(0, 3), V(3, 3), V(3, 2), V(1, 2), V(1, 1), V(3, 1), V(3, 0) };
        List<int> tris = new List<int>();
        // Eight vertices give 8 − 2 = 6 triangles. Their area, 7, is the 3 by 3 square minus the 2
        // by 1 notch.
        Assert.Equal(6, Vector2Ext.Triangulate(c, tris));
        Assert.Equal(7f, TriangleArea(c, tris), 4);
    }

    // A collinear vertex is dropped, a counter-clockwise ring has no ear, two points no triangle.
    [Theory]
    [InlineData(new float[] { 0, 0, 0, 1, 0, 2, 2, 2, 2, 0 }, 2)]
    [InlineData(new float[] { 0, 0, 1, 0, 1, 1, 0, 1 }, 0)]
    [InlineData(new float[] { 0, 0, 1, 0 }, 0)]
    public void TriangulateSkipsWhatItCannotClip(float[] xy, int count)
    {
        // The flat array holds x,y pairs. The first row has (0,1) on the line from (0,0) to (0,2),
        // which leaves a 2 by 2 square of two triangles and area 4. The area check is skipped when
        // nothing was clipped.
        Vector2[] poly = new Vector2[xy.Length / 2];
        for (int i = 0; i < poly.Length; i++) poly[i] = V(xy[2 * i], xy[2 * i + 1]);
        List<int> tris = new List<int>();
        Assert.Equal(count, Vector2Ext.Triangulate(poly, tris));
        if (count > 0) Assert.Equal(Vector2Ext.PolygonArea(poly), TriangleArea(poly, tris), 4);
    }

    [Fact]
    public void ConvexHullDropsInnerPointsAndClosesTheLoop()
    {
        // (2,-1) is inside and (1,-1) lies on the edge to (2,-2).
        Vector2[] sorted = { V(0, 0), V(1, -1), V(2, -2), V(2, -1), V(3, -2), V(4, 0) };
        // The hull array holds one more slot than the input has points, leaving room for the
        // closing copy of the first point.
        Vector2[] hull = new Vector2[7];
        // The input is sorted by x. (2,-1) is inside and (1,-1) lies on the lower edge, so four
        // corners remain, plus the closing point, which makes 5.
        Assert.Equal(5, Vector2Ext.ConvexHull(sorted, 6, hull));
        Assert.Equal(new[] { V(0, 0), V(2, -2), V(3, -2), V(4, 0), V(0, 0) }, hull[..5]);

        Vector2[] line = { V(0, 0), V(0, 1), V(0, 3) };
        // A vertical line of three points keeps only its two ends, plus the closing point.
        Assert.Equal(3, Vector2Ext.ConvexHull(line, 3, hull));
        Assert.Equal(new[] { V(0, 0), V(0, 3), V(0, 0) }, hull[..3]);
    }

    [Fact]
    public void PolygonFromTrianglesKeepsTheOuterLoop()
    {
        // The triangles 0,1,2 and 2,1,3 share the edge 1-2, which is inner. The remaining edges
        // make the loop 0,1,3,2.
        Assert.Equal(new ushort[] { 0, 1, 3, 2 }, Vector2Ext.PolygonFromTriangles(new ushort[] { 0, 1, 2, 2, 1, 3 }));
    }

    // Both spans are one unit long, the second starting at x: boxes that touch intersect,
    // circles that touch do not.
    [Theory]
    [InlineData(0.5f, true, true)]
    [InlineData(1f, true, false)]
    [InlineData(1.5f, false, false)]
    public void BoundsIntersect(float x, bool boxes, bool spheres)
    {
        // The first box is built from its corners in reverse order and still covers [0,1]×[0,1].
        // The circles have centres 0.5 and x + 0.5 and radius 0.5 each. At x = 1 the distance
        // between the centres, 1, equals the sum of the radii, so they touch but do not intersect.
        Assert.Equal(boxes, BBox2D.Intersect(BBox2D.FromLine(V(1, 1), V(0, 0)), BBox2D.FromLine(V(x, 0), V(x + 1, 1))));
        Assert.Equal(spheres, BSphere2D.Intersect(BSphere2D.FromLine(V(0, 0), V(1, 0)), BSphere2D.FromLine(V(x, 0), V(x + 1, 0))));
    }

    [Fact]
    public void EdgesMeasureAChainAndEvaluatePointsAlongIt()
    {
        // The edges are 5 and 10 long, which makes 15 in total, the value passed in. The first
        // edge therefore has t = 5/15 and m = 15/5 = 3.
        Vector2Edge[] edges = Vector2Edge.FromPoints(new List<Vector2> { V(0, 0), V(3, 4), V(3, 14) }, 15);
        Assert.Equal(2, edges.Length);
        Assert.Equal(5f, edges[0].magnitude, 4);
        Assert.Equal(1f / 3f, edges[0].t, 4);
        Assert.Equal(3f, edges[0].m, 4);
        // Half of 15 is 7.5: the first 5 units cover the first edge, and 2.5 more up the second
        // give (3, 6.5). A factor of 2, past the end, gives (0,0). One point makes no edge.
        Core.Near(V(3, 6.5f), Vector2Ext.EvaluatePoint(new List<Vector2Edge>(edges), 0.5f));
        Core.Near(V(0, 0), Vector2Ext.EvaluatePoint(new List<Vector2Edge>(edges), 2f));
        Assert.Empty(Vector2Edge.FromPoints(new List<Vector2> { V(1, 1) }, 15));
    }
}

[Collection("Engine")]
public class TextAndFileTests : IDisposable
{
    readonly string dir = Host.TempDir();
    readonly string oldPath = Application.persistentDataPath;

    public TextAndFileTests()
    {
        EngineHost.Reset();
        Application.persistentDataPath = dir;
    }

    public void Dispose()
    {
        Application.persistentDataPath = oldPath;
        Directory.Delete(dir, true);
    }

    [Fact]
    public void EncodeHidesTextAndDecodeRestoresIt()
    {
        // Encode is expected to give uppercase hex text that Decode turns back into the same
        // string, including non-ASCII text. DecodeHexString reads UTF-8 byte pairs and ignores the
        // odd trailing digit in "C3A9F".
        Assert.Equal("51513D3D", "A".Encode());
        Assert.Equal("façade ✓", "façade ✓".Encode().Decode());
        Assert.Equal("C3A9", StringExtension.EncodeHexString("é"));
        Assert.Equal("é", StringExtension.DecodeHexString("C3A9F"));
    }

    // Bad hex, then good hex that is not base64.
    [Theory]
    [InlineData("ZZ")]
    [InlineData("41")]
    public void DecodeRejectsWhatEncodeCannotHaveMade(string text)
    {
        // Both texts give a FormatException, whichever step of Decode rejects them.
        Assert.Throws<FormatException>(() => text.Decode());
    }

    [Fact]
    public void BinaryDataSurvivesSaveAndLoad()
    {
        Dictionary<string, int> data = new Dictionary<string, int> { { "level", 7 }, { "stars", 3 } };
        // The path is relative to Application.persistentDataPath, which is the temporary folder
        // here.
        FileUtility.SaveBinaryData("save.bin", data);
        Assert.True(File.Exists(Path.Combine(dir, "save.bin")));
        Assert.Equal(data, FileUtility.LoadBinaryData<Dictionary<string, int>>("save.bin"));

        // A missing file gives default(T): null for a dictionary and 0 for an int.
        Assert.Null(FileUtility.LoadBinaryData<Dictionary<string, int>>("missing.bin"));
        Assert.Equal(0, FileUtility.LoadBinaryData<int>("missing.bin"));
    }

    [Fact]
    public void SerializedBytesDeserializeToTheSameData()
    {
        List<string> data = new List<string> { "red", "green", "blue" };
        byte[] bytes = FileUtility.SerializeData(data);
        Assert.Equal(data, FileUtility.DeserializeData<List<string>>(bytes));
        Assert.Equal(11, bytes[^1]);                      // ends with the message-end record, no unused tail
    }
}

[Collection("Engine")]
public class ScoreAndTimeTests : IDisposable
{
    readonly string dir = Host.TempDir();
    readonly string oldPath = Application.persistentDataPath;

    /// <summary>
    /// The listener records each call as "id:score" so the test can check both order and count.
    /// </summary>
    class Listener : IGameScoreListener
    {
        public List<string> calls = new List<string>();
        public void ScoreUpdated(string id, int score) { calls.Add(id + ":" + score); }
    }

    public ScoreAndTimeTests()
    {
        EngineHost.Reset();
        Application.persistentDataPath = dir;
        // Init and RemoveEvents start each test with fresh score state and no time handlers left
        // by an earlier test.
        GameScoreUtility.Init(null);
        GameTimeUtility.RemoveEvents();
    }

    public void Dispose()
    {
        GameScoreUtility.Reset();
        GameScoreUtility.RemoveListeners();
        GameScoreUtility.MinValue = 0;
        GameScoreUtility.MaxValue = int.MaxValue;
        GameScoreUtility.Mode = 0;
        GameTimeUtility.RemoveEvents();
        Application.persistentDataPath = oldPath;
        Directory.Delete(dir, true);
    }

    /// <summary>
    /// Submit is expected to call back before it returns, or the −1 would come back unchanged.
    /// </summary>
    static int Submitted()
    {
        int submitted = -1;
        GameScoreUtility.Submit(s => submitted = s);
        return submitted;
    }

    [Fact]
    public void ScoreKeepsTotalAndPerIdScores()
    {
        // 10 + 5 + 7 + 3 = 25 in total, and "a" gets two adds worth 15. The add with no id creates
        // no entry, and an empty id finds none. Submit adds the bonus: 25 + 4 = 29.
        GameScoreUtility.Add(10, "a");
        GameScoreUtility.Add(5, "a");
        GameScoreUtility.Add(7, "b");
        GameScoreUtility.Add(3);
        Assert.Equal(25, GameScoreUtility.Score);
        GameScoreUtility.GameScore a = GameScoreUtility.GetGameScore("a");
        Assert.Equal(2, a.Count);
        Assert.Equal(15, a.Score);
        Assert.Null(GameScoreUtility.GetGameScore(""));
        GameScoreUtility.Bonus = 4;
        Assert.Equal(29, Submitted());

        GameScoreUtility.Reset();
        Assert.Equal(0, GameScoreUtility.Score);
        Assert.Equal(0, GameScoreUtility.Bonus);
        Assert.Null(GameScoreUtility.GetGameScore("a"));
        Assert.Equal(0, Submitted());
    }

    [Fact]
    public void ScoreStaysWithinMinAndMax()
    {
        // The minimum of 0 turns −10 into 0. Once the maximum is 100, adding 150 stops at 100, and
        // the submitted score is capped the same way.
        GameScoreUtility.Add(-10);
        Assert.Equal(0, GameScoreUtility.Score);
        GameScoreUtility.MaxValue = 100;
        GameScoreUtility.Add(150);
        Assert.Equal(100, GameScoreUtility.Score);
        Assert.Equal(100, Submitted());
    }

    // Every sixth update at 10 a second, or a forced one, moves the shown value by the
    // largest power of ten within the gap.
    [Fact]
    public void VisualScoreCountsTowardTheScore()
    {
        // Five updates leave the shown value at 0. The sixth is the first to move it, and the
        // largest power of ten within the gap of 250 is 100. Forced updates then step by 100 to
        // 200 and by 10 up to 250, then hold. After Add(−250) the score is 0 and the gap is 250,
        // so the value falls by 100 to 150.
        GameScoreUtility.Init("0000", 10);
        GameScoreUtility.Add(250);
        for (int i = 0; i < 5; i++) GameScoreUtility.Update();
        Assert.Equal(0, GameScoreUtility.GetValue());
        GameScoreUtility.Update();
        Assert.Equal("0100", GameScoreUtility.GetString());

        List<int> shown = new List<int>();
        for (int i = 0; i < 7; i++) { GameScoreUtility.Update(true); shown.Add(GameScoreUtility.GetValue()); }
        Assert.Equal(new[] { 200, 210, 220, 230, 240, 250, 250 }, shown);

        GameScoreUtility.Add(-250);
        GameScoreUtility.Update(true);
        Assert.Equal(150, GameScoreUtility.GetValue());
    }

    [Fact]
    public void BestScoresKeepTodayAndAllTimePerMode()
    {
        // The second round scores 30 + 5 bonus = 35. That is below the 50 from the first round, so
        // both bests stay 50 for mode 2, while mode 0 still has 0.
        GameScoreUtility.Mode = 2;
        GameScoreUtility.Add(50);
        GameScoreUtility.UpdateBestScores();
        GameScoreUtility.Reset();
        GameScoreUtility.Add(30);
        GameScoreUtility.Bonus = 5;
        GameScoreUtility.UpdateBestScores();
        Assert.Equal(50, GameScoreUtility.TodayBest);
        Assert.Equal(50, GameScoreUtility.AlltimeBest);
        Assert.Equal(50, GameScoreUtility.GetTodayBest(2));
        Assert.Equal(50, GameScoreUtility.GetAlltimeBest(2));
        Assert.Equal(0, GameScoreUtility.GetAlltimeBest(0));
        Assert.Equal(GameScoreUtility.Date, GameScoreUtility.TodayBestDate);

        // A best from another day gives way to today's lower score.
        GameScoreUtility.TodayBestDate = GameScoreUtility.Date + 1;
        GameScoreUtility.SetTodayBestDate(2, GameScoreUtility.Date + 1);
        GameScoreUtility.UpdateBestScores();
        Assert.Equal(35, GameScoreUtility.TodayBest);
        Assert.Equal(35, GameScoreUtility.GetTodayBest(2));
        Assert.Equal(GameScoreUtility.Date, GameScoreUtility.GetTodayBestDate(2));
        Assert.Equal(50, GameScoreUtility.AlltimeBest);
    }

    [Fact]
    public void ListenersHearEachAddOnceUntilRemoved()
    {
        Listener listener = new Listener();
        // The second add of the same listener changes nothing: each Add still calls it once. After
        // DelListener it hears nothing.
        GameScoreUtility.AddListener(listener);
        GameScoreUtility.AddListener(listener);
        GameScoreUtility.Add(5, "x");
        GameScoreUtility.Add(3, "x");
        GameScoreUtility.DelListener(listener);
        GameScoreUtility.Add(1, "x");
        Assert.Equal(new[] { "x:5", "x:3" }, listener.calls);
    }

    [Theory]
    [InlineData(GameTimeUtility.TimeState.Increase, 12.5)]
    [InlineData(GameTimeUtility.TimeState.Decrease, 7.5)]
    [InlineData(GameTimeUtility.TimeState.Stopped, 10)]
    public void TimeRunsUpOrDownWithoutLimit(GameTimeUtility.TimeState state, double seconds)
    {
        // Starting at 10 s, one update of 2.5 s gives 12.5, 7.5 or an unchanged 10. The zero limit
        // plays no part in these states.
        GameTimeUtility.Init(TimeSpan.FromSeconds(10), TimeSpan.Zero, state);
        GameTimeUtility.Update(2.5f);
        Assert.Equal(TimeSpan.FromSeconds(seconds), GameTimeUtility.Time);
    }

    [Theory]
    [InlineData(GameTimeUtility.TimeState.DecreaseToLimit, 3, 0, 1)]
    [InlineData(GameTimeUtility.TimeState.IncreaseToLimit, 0, 3, 2)]
    public void TimeStopsAtItsLimitAndSaysSoOnce(GameTimeUtility.TimeState state, int start, int limit, int afterOne)
    {
        List<double> changed = new List<double>(), reached = new List<double>();
        GameTimeUtility.TimeChanged += t => changed.Add(t.TotalSeconds);
        GameTimeUtility.TimeLimit += t => reached.Add(t.TotalSeconds);
        GameTimeUtility.Init(TimeSpan.FromSeconds(start), TimeSpan.FromSeconds(limit), state);
        // TimeChanged fires once for Init with the start value, then once for each update.
        // DecreaseToLimit goes 3 → 1 → 0, clamped from −1, and IncreaseToLimit goes 0 → 2 → 3,
        // clamped from 4. The third update still reports the limit as a change but does not fire
        // TimeLimit again.
        for (int i = 0; i < 3; i++) GameTimeUtility.Update(2);
        Assert.Equal(new double[] { start, afterOne, limit, limit }, changed);
        Assert.Equal(new double[] { limit }, reached);
    }
}

[Collection("Engine")]
public class StoreAndPaletteTests : IDisposable
{
    /// <summary>
    /// Reflection sets the private static selection back to None, so each test runs the installer
    /// detection afresh.
    /// </summary>
    static readonly FieldInfo selected = typeof(StoreUtility).GetField("m_selectedStore", BindingFlags.NonPublic | BindingFlags.Static);

    public StoreAndPaletteTests()
    {
        EngineHost.Reset();
        selected.SetValue(null, Store.None);
    }

    public void Dispose()
    {
        Application.installerName = null;
        selected.SetValue(null, Store.None);
    }

    [Fact]
    public void SelectedStoreIsDetectedOnceAndOpensItsPage()
    {
        Application.installerName = "com.android.vending";
        Assert.Equal(Store.GooglePlay, StoreUtility.SelectedStore);
        // After the first read the selection is cached. Changing the installer no longer alters
        // it, and IsInstallerStore and OpenStore still use Google Play.
        Application.installerName = "com.amazon.venezia";
        Assert.True(StoreUtility.IsInstallerStore(Store.GooglePlay));
        Assert.Equal(new[] { "market://details?id=com.app" }, Host.Opened(() => StoreUtility.OpenStore("com.app")));
    }

    [Theory]
    [InlineData("com.android.vending", Store.GooglePlay)]
    [InlineData("com.amazon.venezia", Store.Amazon)]
    [InlineData("com.sec.android.app.samsungapps", Store.SamsungApps)]
    [InlineData("Samsung", Store.SamsungApps)]
    [InlineData("GalaxyStore", Store.SamsungApps)]
    [InlineData("com.apple.appstore", Store.Skillz)]
    [InlineData(null, Store.Skillz)]
    public void InstallerNamePicksTheStore(string installer, Store store)
    {
        Application.installerName = installer;
        Assert.Equal(store, StoreUtility.GetInstallerStore());
    }

    [Theory]
    [InlineData(Store.Amazon, "amzn://apps/android?p=id7")]
    [InlineData(Store.AppleStore, "itms-apps://itunes.apple.com/app/idid7?mt=8")]
    [InlineData(Store.GooglePlay, "market://details?id=id7")]
    [InlineData(Store.SamsungApps, "samsungapps://ProductDetail/id7")]
    [InlineData(Store.Skillz, "http://games.skillz.com/game/id7")]
    [InlineData(Store.Unknown, "")]
    public void EachStoreHasItsUrl(Store store, string url)
    {
        Assert.Equal(url, StoreUtility.GetStoreUrl(store, "id7"));
    }

    [Theory]
    [InlineData(Store.GooglePlay, "market://dev?id=d1")]
    [InlineData(Store.Amazon, "amzn://apps/android?asin=d1&showAll=1")]
    [InlineData(Store.AppleStore, "itms-apps://itunes.apple.com/developer/idd1")]
    [InlineData(Store.SamsungApps, "http://apps.samsung.com/appquery/sellerProductList.as?SellerID=d1")]
    [InlineData(Store.Skillz, "http://www.studio.example")]
    public void DeveloperPageOpensPerStore(Store store, string url)
    {
        Assert.Equal(new[] { url }, Host.Opened(() => StoreUtility.OpenDeveloperPage(store, "d1")));
    }

    [Fact]
    public void NoStoreOrNoAppIdOpensNothing()
    {
        // Store.None logs the error and gives an empty URL. OpenStore with None, or with an empty
        // app id, opens nothing.
        List<string> logs = Host.Logged(() => Assert.Equal("", StoreUtility.GetStoreUrl(Store.None, "id7")));
        Assert.Contains("Error: StoreUtility store not selected!", logs);
        Assert.Empty(Host.Opened(() => StoreUtility.OpenStore(Store.None, "id7")));
        Assert.Empty(Host.Opened(() => StoreUtility.OpenStore(Store.GooglePlay, "")));
    }

    [Theory]
    [InlineData("Amazon", Store.Amazon)]
    [InlineData("amazon", Store.Unknown)]
    public void StringToStoreMatchesExactNames(string text, Store store)
    {
        Assert.Equal(store, StoreUtility.StringToStore(text));
    }

    [Fact]
    public void PaletteGivesColoursShadesAndWhiteOutOfRange()
    {
        ColorPalette palette = ScriptableObject.CreateInstance<ColorPalette>();
        palette.colors = new[] { Color.red, Color.green };
        Assert.Equal(2, palette.Count);
        Assert.Equal(Color.green, palette.GetColor(1));
        // Indexes 2 and −1 are outside the two colours and give white instead of throwing.
        Assert.Equal(Color.white, palette.GetColor(2));
        Assert.Equal(Color.white, palette.GetColor(-1));
        // The second argument replaces the alpha and keeps the colour. Darkening red by 0.5 halves
        // its red channel and keeps the alpha at 1. Brightening red by 2 is expected to give
        // white.
        Assert.Equal(new Color(0, 1, 0, 0.25f), palette.GetColor(1, 0.25f));
        Assert.Equal(new Color(0.5f, 0, 0, 1), palette.GetDarkerColor(0, 0.5f));
        Assert.Equal(Color.white, palette.GetBrighterColor(0, 2f));
    }
}
