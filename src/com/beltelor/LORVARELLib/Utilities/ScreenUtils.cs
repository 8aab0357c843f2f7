using UnityEngine;

namespace com.beltelor.LORVARELLib.Utilities {
  /// <summary>Converts between percents of the screen (0..100) and absolute screen units.</summary>
  public static class ScreenUtils {
    public static float pWidthToAbs(this float percent) { return Screen.width * percent / 100f; }
    public static float pHeightToAbs(this float percent) { return Screen.height * percent / 100f; }
    public static float aWidthToPerc(this float absolute) { return absolute / Screen.width * 100f; }
    public static float aHeightToPerc(this float absolute) { return absolute / Screen.height * 100f; }
  }
}
