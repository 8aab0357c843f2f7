using System;
using com.beltelor.LORVARELLib.Functional;

namespace com.beltelor.LORVARELLib.Extensions {
  public static class ActionExts {
    public static Act andThen(this Act first, Act second) {
      return () => {
        first();
        second();
      };
    }

    public static Action andThenSys(this Action first, Action second) {
      return () => {
        first();
        second();
      };
    }
  }
}
