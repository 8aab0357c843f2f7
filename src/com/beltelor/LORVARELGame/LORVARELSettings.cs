using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELLib.Android;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Logger.Reporting;
using static com.beltelor.LORVARELGame.LORVARELGame;
using static com.beltelor.LORVARELLib.Logger.Reporting.SentryAPI;

namespace com.beltelor.LORVARELGame {
  public static class LORVARELSettings {
    // GENERAL APPLICATION SETTINGS ------------------------------------------

    // do not forget to add error reporting data to GeneratedBuildInfo.cs
    public static readonly ErrorReporter.AppInfo appInfo = new ErrorReporter.AppInfo(
      GeneratedBuildInfo.bundleIdentifier, GeneratedBuildInfo.bundleVersion,
      GeneratedBuildInfo.productName
    );

    public static string appName { get { return appInfo.productName; } }
    public static string appVersion { get { return appInfo.bundleVersion; } }

    public static readonly bool portrait = true;
    /// <summary>
    /// Android devices row heights change between versions with
    /// and w/o navigation. We might want to disable stable layout for
    /// older Androids so that players would be able to see the whole picture.
    /// </summary>
    public static readonly bool androidUseStableLayout = false;

    /// <summary>
    /// Should LORVARELGame start automatically after First Scene Load?
    /// </summary>
    public static readonly bool LORVARELGameAutoSetup = false;

    public static readonly string[] configurationUrls = F.arrayFill(
      3, idx => $"https://{idx+1}.config.game-configs.example/configs-v2/fun-kid-racings.json"
    );

    public static readonly int screenTimeout = -1;
    //sleep mode -1 is never, 0 is default(30 seconds), n = n seconds. 

    // ERROR REPORTING AND ANALYTICS SETTINGS--------------------------------
    
    public static readonly string sentryDsn = GeneratedBuildInfo.sentryDSN;

    // Without this, you are not tracked*
    public static readonly Option<ErrorReportingData> errorReportingData = 
      F.some(new ErrorReportingData(
        appInfo,
        SentryAPI.DSN.fromDSN(GeneratedBuildInfo.sentryDSN).fold(
          err => {
            Log.error("Error while parsing sentry DSN: " + err);
            return F.none<DSN>();
          },
          dsn => F.some(dsn)
        )
      ));

    // Without this, tracking the game is completely off
    public static readonly Option<AnalyticsData> analytics = 
    F.some(new AnalyticsData(
      "UA-00000000-0",
      appName,
      LORVARELGame.appVersion
    ));
  }
}
