using UnityEngine;

namespace com.beltelor.LORVARELLib.Logger.Reporting {
  public static class ErrorReporter {
    /// <summary>What a report tells of the app.</summary>
    public struct AppInfo {
      public readonly string bundleIdentifier, bundleVersion, productName;

      public AppInfo(string bundleIdentifier, string bundleVersion, string productName) {
        this.bundleIdentifier = bundleIdentifier;
        this.bundleVersion = bundleVersion;
        this.productName = productName;
      }
    }

    public struct ErrorData {
      public readonly LogType errorType;
      public readonly string message, backtrace;

      public ErrorData(LogType errorType, string message, string backtrace) {
        this.errorType = errorType;
        this.message = message;
        this.backtrace = backtrace;
      }
    }

    public delegate void OnError(ErrorData data);

    /// <summary>
    /// Errors, asserts and exceptions logged through Unity go to onError. With reporting disabled
    /// nothing is registered.
    /// </summary>
    public static void registerToUnity(OnError onError, bool enableReporting) {
      if (!enableReporting) return;
      Application.logMessageReceived += (message, backtrace, type) => {
        if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
          onError(new ErrorData(type, message, backtrace));
      };
    }
  }
}
