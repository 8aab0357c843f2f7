using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib {
  class MathUtils {
    /// <summary>
    /// Intersects the infinite lines through each point pair, not the segments. For example,
    /// (0,0)-(2,2) and (0,2)-(2,0) give delta -8 and the point (1,1).
    /// </summary>
    public static Option<Vector2> LineIntersectionPoint(Vector2 ps1, Vector2 pe1, Vector2 ps2, Vector2 pe2) {
      // Get A,B,C of first line - points : ps1 to pe1
      var A1 = pe1.y - ps1.y;
      var B1 = ps1.x - pe1.x;
      var C1 = A1*ps1.x + B1*ps1.y;

      // Get A,B,C of second line - points : ps2 to pe2
      var A2 = pe2.y - ps2.y;
      var B2 = ps2.x - pe2.x;
      var C2 = A2 * ps2.x + B2 * ps2.y;

      // Get delta and check if the lines are parallel
      var delta = A1*B2 - A2*B1;
      // Exact float comparison, so nearly parallel lines still return a point, possibly very far
      // away.
      if(delta == 0f) return F.none<Vector2>();

      // now return the Vector2 intersection point
      return F.some(new Vector2(
        (B2*C1 - B1*C2) / delta,
        (A1*C2 - A2*C1) / delta
      ));
    }
    
    /// <summary>
    /// Lines are given as a point plus a direction. Both outputs stay at Vector3.zero when false is
    /// returned.
    /// </summary>
    public static bool ClosestPointsOnTwoLines(out Vector3 closestPointLine1, out Vector3 closestPointLine2, Vector3 linePoint1, Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2){
 
      closestPointLine1 = Vector3.zero;
      closestPointLine2 = Vector3.zero;
 
      float a = Vector3.Dot(lineVec1, lineVec1);
      float b = Vector3.Dot(lineVec1, lineVec2);
      float e = Vector3.Dot(lineVec2, lineVec2);
 
      // d = |v1|²|v2|² - (v1·v2)². It is zero only for parallel or zero-length directions.
      float d = a*e - b*b;
 
      //lines are not parallel
      if(d != 0.0f){
 
        Vector3 r = linePoint1 - linePoint2;
        float c = Vector3.Dot(lineVec1, r);
        float f = Vector3.Dot(lineVec2, r);
 
        // s and t are parameters along lineVec1 and lineVec2. With unit directions they are
        // distances from the line points.
        float s = (b*f - c*e) / d;
        float t = (a*f - c*b) / d;
 
        closestPointLine1 = linePoint1 + lineVec1 * s;
        closestPointLine2 = linePoint2 + lineVec2 * t;
 
        return true;
      }
 
      else{
        return false;
      }
    }

    // http://stackoverflow.com/a/7050247
    public static int PointOnWhichSideOfLineSegment(Vector3 linePoint1, Vector3 linePoint2, Vector3 point) {
      // Returns 0 on the segment, 1 on the linePoint1 side and 2 beyond linePoint2. For a segment
      // from (0,0,0) to (2,0,0), the point (1,0,0) gives 0, (3,0,0) gives 2 and (-1,0,0) gives 1.
      var lineVec = linePoint2 - linePoint1;
      var pointVec = point - linePoint1;

      var dot = Vector3.Dot(pointVec, lineVec);

      // point is on side of linePoint2, compared to linePoint1
      if (dot > 0) {

        // point is on the line segment
        if (pointVec.magnitude <= lineVec.magnitude) {
          return 0;
        }

        // point is not on the line segment and it is on the side of linePoint2
        else {
          return 2;
        }
      }

      // Point is not on side of linePoint2, compared to linePoint1.
      // Point is not on the line segment and it is on the side of linePoint1.
      else {
        // Includes dot == 0, so a point exactly at linePoint1 returns 1, not 0.
        return 1;
      }
    }
    
    public static bool AreLineSegmentsCrossing(Vector3 pointA1, Vector3 pointA2, Vector3 pointB1, Vector3 pointB2) {
      var lineVecA = pointA2 - pointA1;
      var lineVecB = pointB2 - pointB1;

      Vector3 closestPointA;
      Vector3 closestPointB;

      // Parallel or collinear segments make this false, so they report not crossing.
      var valid = ClosestPointsOnTwoLines(
        out closestPointA, out closestPointB, 
        pointA1, lineVecA.normalized, 
        pointB1, lineVecB.normalized
      );
      if (valid) {
        var pointASide = PointOnWhichSideOfLineSegment(pointA1, pointA2, closestPointA);
        var pointBSide = PointOnWhichSideOfLineSegment(pointB1, pointB2, closestPointB);

        // if both closest points are on both line segments line segments are crossing
        if (pointASide == 0 && pointBSide == 0) {
          return true;
        }
        else {
          return false;
        }
      }
      else {
        return false;
      }
    }
  }
}
