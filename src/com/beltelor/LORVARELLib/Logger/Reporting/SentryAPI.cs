using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Logger.Reporting {
  /// <summary>Sends error reports to a Sentry store as JSON events.</summary>
  public static class SentryAPI {
    public struct Keys {
      public readonly string publicKey;
      public readonly Option<string> secretKey;

      public Keys(string publicKey, Option<string> secretKey) {
        this.publicKey = publicKey;
        this.secretKey = secretKey;
      }
    }

    /// <summary>"scheme://publicKey[:secretKey]@host[:port][/path]/projectId".</summary>
    public struct DSN {
      public readonly string reportingUrl;
      public readonly Keys keys;

      public DSN(string reportingUrl, Keys keys) {
        this.reportingUrl = reportingUrl;
        this.keys = keys;
      }

      /// <summary>The DSN, or why it could not be read.</summary>
      public static Either<string, DSN> fromDSN(string dsn) {
        Uri uri;
        if (!Uri.TryCreate(dsn ?? "", UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
          return Either<string, DSN>.Left($"Not an http(s) URL: '{dsn}'");
        var userInfo = uri.UserInfo.Split(new[] { ':' }, 2);
        if (userInfo[0] == "")
          return Either<string, DSN>.Left($"No public key in '{dsn}'");
        var path = uri.AbsolutePath.TrimEnd('/');
        var slash = path.LastIndexOf('/');
        var projectId = path.Substring(slash + 1);
        if (projectId == "")
          return Either<string, DSN>.Left($"No project id in '{dsn}'");
        return Either<string, DSN>.Right(new DSN(
          $"{uri.Scheme}://{uri.Authority}{path.Substring(0, slash)}/api/{projectId}/store/",
          new Keys(userInfo[0], userInfo.Length > 1 && userInfo[1] != "" ? F.some(userInfo[1]) : F.none<string>())
        ));
      }

      public override string ToString() { return $"DSN[{reportingUrl}, key={keys.publicKey}]"; }
    }

    /// <summary>Pairs added to each report, read anew when the report is made.</summary>
    public class ExtraData {
      readonly Act<Act<string, string>> fill;

      public ExtraData(Act<Act<string, string>> fill) { this.fill = fill; }

      internal Dictionary<string, string> read() {
        var data = new Dictionary<string, string>();
        fill((key, value) => data[key] = value);
        return data;
      }
    }

    public static ErrorReporter.OnError createOnError(
      string loggerName, string reportingUrl, Keys keys, ErrorReporter.AppInfo appInfo, ExtraData extraData
    ) {
      return create(loggerName, reportingUrl, keys, appInfo, extraData, F.none<string>());
    }

    /// <summary>As createOnError, with the reports marked as coming from the editor.</summary>
    public static ErrorReporter.OnError createEditorOnError(
      string loggerName, DSN dsn, ErrorReporter.AppInfo appInfo, ExtraData extraData
    ) {
      return create(loggerName, dsn.reportingUrl, dsn.keys, appInfo, extraData, F.some("editor"));
    }

    static ErrorReporter.OnError create(
      string loggerName, string reportingUrl, Keys keys, ErrorReporter.AppInfo appInfo, ExtraData extraData,
      Option<string> environment
    ) {
      return data => {
        var extra = extraData.read();
        extra["backtrace"] = data.backtrace;
        var report = new Dictionary<string, object> {
          { "event_id", Guid.NewGuid().ToString("N") },
          { "timestamp", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss") },
          { "logger", loggerName },
          { "platform", "csharp" },
          { "level", "error" },
          { "message", data.message },
          { "release", appInfo.bundleVersion },
          { "tags", new Dictionary<string, string> {
            { "log-type", data.errorType.ToString() },
            { "bundle-identifier", appInfo.bundleIdentifier },
            { "product-name", appInfo.productName },
            { "unity-platform", Application.platform.ToString() }
          } },
          { "extra", extra }
        };
        environment.each(env => report["environment"] = env);
        var headers = new Dictionary<string, string> {
          { "Content-Type", "application/json" },
          { "X-Sentry-Auth", authHeader(keys) }
        };
        new WWW(reportingUrl, Encoding.UTF8.GetBytes(JsonSerializer.Serialize(report)), headers);
      };
    }

    static string authHeader(Keys keys) {
      return "Sentry sentry_version=7, sentry_client=LORVARELLib/1.0, "
        + $"sentry_timestamp={DateTimeOffset.UtcNow.ToUnixTimeSeconds()}, sentry_key={keys.publicKey}"
        + keys.secretKey.fold("", s => ", sentry_secret=" + s);
    }
  }
}
