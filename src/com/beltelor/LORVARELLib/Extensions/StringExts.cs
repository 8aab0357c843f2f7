namespace com.beltelor.LORVARELLib.Extensions {
  public static class StringExts {
    public static string trimTo(this string s, int length) {
      return s.Length > length ? s.Substring(0, length) : s;
    }
  }
}
