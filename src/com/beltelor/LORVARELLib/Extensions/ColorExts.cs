using UnityEngine;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class ColorExts {
    public static Color withAlpha(this Color c, float alpha) { return new Color(c.r, c.g, c.b, alpha); }
  }
}
