/*
 * Pairs an A/B test variant with analytics reporting of views and actions. The factory reads the
 * test from config and assigns the variant by the game's analytics client id. It takes the
 * reported name and the reporting switch from optional config keys, falling back to the test name
 * and to enabled. Both register methods send an event only when reporting is enabled.
 */
namespace com.beltelor.LORVARELGame.Extensions {
  using com.beltelor.LORVARELLib.ABTest;
  using com.beltelor.LORVARELLib.Configuration;
  using com.beltelor.LORVARELLib.Functional;

  class ABTestWithGA {
    readonly string name;
    public readonly ABTestVariant variant;
    readonly bool useAnalytics;

    public static ABTestWithGA a(string name, IConfig cfg) {
      return new ABTestWithGA(
        cfg.optString("analytics-name").getOrElse(name),
        ABTest.fromConfig(name, cfg).getAssignedVariant(LORVARELGame.analyticsClientId),
        cfg.optBool("use-analytics").getOrElse(true)
      );
    }

    public ABTestWithGA(string name, ABTestVariant variant, bool useAnalytics) {
      this.name = name;
      this.variant = variant;
      this.useAnalytics = useAnalytics;
    }

    public void registerView() {
      if(useAnalytics)
        LORVARELGame.instance.analytics.Event("AB " + name, variant.name, "AB View");
    }
    public void registerAction(string action) {
      if (useAnalytics)
        LORVARELGame.instance.analytics.Event("AB " + name, variant.name, action);
    }
  }
}
