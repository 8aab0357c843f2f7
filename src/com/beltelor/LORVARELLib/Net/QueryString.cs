using System;
using System.Collections.Generic;
using System.Linq;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Net {
  public static class QueryString {
    /// <summary>"k1=v1&amp;k2=v2", each key and value URL-encoded.</summary>
    public static string build(IEnumerable<Tpl<string, string>> entries) {
      return string.Join("&", entries.Select(t => Uri.EscapeDataString(t._1) + "=" + Uri.EscapeDataString(t._2 ?? "")));
    }
  }
}
