using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  public static class RectUtils {
    /// <summary>
    /// Left and width use the width conversion. Top and height use the height conversion.
    /// </summary>
    public static Rect percent(float leftP, float topP, float widthP, float heightP) {
      return new Rect(
        leftP.pWidthToAbs(), 
        topP.pHeightToAbs(),
        widthP.pWidthToAbs(),
        heightP.pHeightToAbs());
    }

    /// <summary>
    /// Given a Rect in absolute coordinates return a new Rect in percentage coordinates on current screen. 
    /// </summary>
    public static Rect absoluteToPercentage(this Rect rect) {
      return new Rect(
        rect.xMin.aWidthToPerc(), rect.yMin.aHeightToPerc(),
        rect.width.aWidthToPerc(), rect.height.aHeightToPerc());
    }

    /// <summary>
    /// Takes start and end edges, not sizes. relPercent(10, 30, 20, 50) equals percent(10, 20, 20,
    /// 30).
    /// </summary>
    public static Rect relPercent(float left, float leftEnd, float top, float topEnd) {
      return percent(left, top, leftEnd - left, topEnd - top);
    }

    // Utilities
    public static Rect with(
      this Rect rect, 
      float? left=null,
      float? top=null,
      float? width=null,
      float? height=null
    ) { return new Rect(left ?? rect.xMin, top ?? rect.yMin, width ?? rect.width, height ?? rect.height); }

    /// <summary>
    /// Scales <paramref name="rect"/>'s width and height by <paramref name="scale"/>
    /// while keeping <paramref name="rect"/>'s center in place.
    /// </summary>
    public static Rect scale(this Rect rect, float scale) {
      // Scales about the center. For example, a 10×4 rect at (0,0) with scale 2 becomes 20×8 at
      // (-5,-2).
      var newWidth = rect.width*scale;
      var newHeight = rect.height*scale;

      var wDiff = newWidth - rect.width;
      var hDiff = newHeight - rect.height;

      return new Rect(rect.xMin - wDiff/2, rect.yMin - hDiff/2, newWidth, newHeight);
    }
  }
}
