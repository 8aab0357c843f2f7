/// <summary>This game's build values.</summary>
public static class GeneratedBuildInfo {
  public const string bundleIdentifier = "com.beltelor.funkidracings";
  public const string bundleVersion = "1.0.0";
  public const string productName = "Kids Racing";
  public const string productShortName = "fun-kid-racings";
  public const string androidStore = "google";
  public const string sentryDSN = "http://publickey:secretkey@errors.game-reports.example/1";
}
