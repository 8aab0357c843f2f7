using System.Linq;
using com.beltelor.LORVARELLib;
using com.beltelor.LORVARELLib.Utilities;
using UnityEngine;
using Xunit;

namespace Tests.Lib {
  public class MathUtilsTest {
    [Fact]
    public void lineIntersectionPoint() {
      var p = MathUtils.LineIntersectionPoint(new Vector2(0, 0), new Vector2(2, 2), new Vector2(0, 2), new Vector2(2, 0));
      Assert.Equal(new Vector2(1, 1), p.get);
      Assert.True(MathUtils.LineIntersectionPoint(
        new Vector2(0, 0), new Vector2(1, 0), new Vector2(0, 1), new Vector2(1, 1)).isEmpty);
    }

    [Fact]
    public void closestPointsOnTwoLines() {
      Vector3 a, b;
      Assert.True(MathUtils.ClosestPointsOnTwoLines(
        out a, out b, new Vector3(0, 0, 0), Vector3.right, new Vector3(1, -1, 1), Vector3.up));
      Assert.Equal(new Vector3(1, 0, 0), a);
      Assert.Equal(new Vector3(1, 0, 1), b);
      Assert.False(MathUtils.ClosestPointsOnTwoLines(
        out a, out b, Vector3.zero, Vector3.right, Vector3.up, Vector3.right));
      Assert.Equal(Vector3.zero, a);
    }

    [Fact]
    public void pointOnWhichSideOfLineSegment() {
      var start = new Vector3(0, 0, 0);
      var end = new Vector3(2, 0, 0);
      Assert.Equal(0, MathUtils.PointOnWhichSideOfLineSegment(start, end, new Vector3(1, 0, 0)));
      Assert.Equal(2, MathUtils.PointOnWhichSideOfLineSegment(start, end, new Vector3(3, 0, 0)));
      Assert.Equal(1, MathUtils.PointOnWhichSideOfLineSegment(start, end, new Vector3(-1, 0, 0)));
      Assert.Equal(1, MathUtils.PointOnWhichSideOfLineSegment(start, end, start));
    }

    [Fact]
    public void areLineSegmentsCrossing() {
      Assert.True(MathUtils.AreLineSegmentsCrossing(
        new Vector3(0, 0, 0), new Vector3(2, 2, 0), new Vector3(0, 2, 0), new Vector3(2, 0, 0)));
      Assert.False(MathUtils.AreLineSegmentsCrossing(
        new Vector3(0, 0, 0), new Vector3(1, 1, 0), new Vector3(3, 0, 0), new Vector3(4, -1, 0)));
      Assert.False(MathUtils.AreLineSegmentsCrossing(
        new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(1, 1, 0)));
    }
  }

  public class Base36Test {
    [Fact]
    public void roundTrip() {
      Assert.Equal("1Z", Base36.Encode(71));
      Assert.Equal(71, Base36.Decode("1Z"));
      Assert.Equal(123456789L, Base36.Decode(Base36.Encode(123456789)));
      Assert.Equal("0", Base36.Encode(0));
    }

    [Fact]
    public void decodeEdges() {
      Assert.Equal(71, Base36.Decode("1z"));
      Assert.Equal(-1, Base36.Decode("1-"));
    }
  }

  public class RectUtilsTest {
    public RectUtilsTest() {
      Screen.width = 200;
      Screen.height = 100;
    }

    [Fact]
    public void percentToAbsolute() {
      var r = RectUtils.percent(10, 20, 50, 50);
      Assert.Equal(new Rect(20, 20, 100, 50), r);
      Assert.Equal(new Rect(10, 20, 50, 50), r.absoluteToPercentage());
    }

    [Fact]
    public void relPercent() {
      Assert.Equal(RectUtils.percent(10, 20, 20, 30), RectUtils.relPercent(10, 30, 20, 50));
    }

    [Fact]
    public void scaleAboutCenter() {
      Assert.Equal(new Rect(-5, -2, 20, 8), new Rect(0, 0, 10, 4).scale(2));
    }
  }

  public class RngTest {
    [Fact]
    public void distributionSumsToOne() {
      var d = Rng.distribution(5);
      Assert.Equal(5, d.Length);
      Assert.Equal(1f, d.Sum(), 4);
      Assert.All(d, v => Assert.InRange(v, 0f, 1f));
    }

    [Fact]
    public void rangeStaysWithinBounds() {
      for (var i = 0; i < 1000; i++) {
        Assert.InRange(Rng.range(2, 5), 2f, 5f);
        Assert.InRange(Rng.range(5, 2), 2f, 5f);
      }
    }
  }
}
