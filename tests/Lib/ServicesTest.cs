using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using com.beltelor.GoogleAnalytics;
using com.beltelor.LORVARELLib.ABTest;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Configuration;
using com.beltelor.LORVARELLib.Data;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger.Reporting;
using com.beltelor.LORVARELLib.Net;
using com.beltelor.LORVARELLib.Retry;
using UnityEngine;
using Xunit;

namespace Tests.Lib {
  public class ServicesTest : IDisposable {
    readonly string root = Directory.CreateTempSubdirectory().FullName;
    readonly List<string> printed = new List<string>();
    readonly Servers.Servers servers;

    public ServicesTest() {
      Player.reset();
      servers = Tests.Framework.Harness.serve(root, printed);
      Directory.CreateDirectory(Path.Combine(root, "configs-v2"));
      File.WriteAllText(Path.Combine(root, "configs-v2/game.json"), @"{""tlpgame"": {
        ""ads"": {""admob"": {""banner-id"": ""b-1"", ""refresh"": 30, ""child"": true}},
        ""types"": [1, 2], ""offerwalls"": [{""weight"": 0.5}, {""weight"": 2}],
        ""ab"": {""variants"": [{""name"": ""a"", ""weight"": 1}, {""name"": ""b"", ""weight"": 3}, {""name"": ""c"", ""weight"": 0}]}}}");
      File.WriteAllText(Path.Combine(root, "configs-v2/bad.json"), "<html>not json</html>");
    }

    public void Dispose() {
      servers.Dispose();
      Player.reset();
      Directory.Delete(root, true);
    }

    static Try<A> await<A>(Future<A> f) {
      var end = DateTime.UtcNow.AddSeconds(10);
      while (f.value.isEmpty && DateTime.UtcNow < end) {
        Player.frame();
        Thread.Sleep(2);
      }
      return f.value.get;
    }

    string awaitPrinted(string prefix) {
      var end = DateTime.UtcNow.AddSeconds(10);
      while (DateTime.UtcNow < end) {
        lock (printed) foreach (var line in printed) if (line.StartsWith(prefix)) return line;
        Thread.Sleep(5);
      }
      throw new TimeoutException("nothing printed starting with " + prefix);
    }

    IConfig served() {
      return await(Config.apply("http://2.config.game-configs.example/configs-v2/game.json?cfg-ver=17", "application/json"))
        .value.get.getSubConfig("tlpgame");
    }

    [Fact]
    public void servedConfigIsReadThroughDottedPaths() {
      var cfg = served();
      Assert.Equal("b-1", cfg.getString("ads.admob.banner-id"));
      var admob = cfg.getSubConfig("ads.admob");
      Assert.Equal(30, admob.getInt("refresh"));
      Assert.Equal(F.some(true), admob.optBool("child"));
      Assert.Equal(F.none<float>(), admob.optFloat("height"));
      Assert.Equal(new List<int> { 1, 2 }, cfg.getIntList("types"));
      Assert.Equal(new[] { 0.5f, 2f }, cfg.getSubConfigList("offerwalls").Select(c => c.getFloat("weight")));
      Assert.True(cfg.optSubConfig("ads.banner").isEmpty);
    }

    [Fact]
    public void wrongContentFailsWithConfigContentError() {
      foreach (var url in new[] { "http://cfg.example/configs-v2/bad.json", "http://geo.example/csv" })
        Assert.IsType<Config.ConfigContentError>(await(Config.apply(url, "application/json")).exception.get);
    }

    [Fact]
    public void missingKeyOrWrongTypeNamesItsFullPath() {
      var admob = served().getSubConfig("ads.admob");
      var missing = Assert.ThrowsAny<Exception>(() => admob.getString("interstitial-id"));
      Assert.Contains("tlpgame.ads.admob.interstitial-id", missing.Message);
      var wrongType = Assert.ThrowsAny<Exception>(() => admob.getInt("banner-id"));
      Assert.Contains("tlpgame.ads.admob.banner-id", wrongType.Message);
      Assert.Contains("tlpgame.offerwalls[1].name",
        Assert.ThrowsAny<Exception>(() => served().getSubConfigList("offerwalls")[1].getString("name")).Message);
    }

    [Fact]
    public void queryStringEscapes() {
      Assert.Equal("a%20b=x%26y%3Dz&c=%C3%BC%2F",
        QueryString.build(F.list(F.t("a b", "x&y=z"), F.t("c", "ü/"))));
    }

    [Fact]
    public void prefValueWrittenIsReadByANewInstance() {
      Assert.False(PrefValue.boolean("purchase|sku", false).read);
      PrefValue.boolean("purchase|sku", false).write(true);
      Assert.True(PrefValue.boolean("purchase|sku", false).read);
      Assert.True(PrefValue.boolean("other", true).read);
    }

    [Fact]
    public void retryRunsAgainAfterItsDelayThenReportsTheFinalFailure() {
      int runs = 0, made = 0;
      var reported = F.none<string>();
      var retry = new Retry<string>(3, 2, () => runs++, msg => reported = F.some(msg));
      Fn<string> message = () => "failed " + ++made;
      retry.start();
      Assert.Equal(1, runs);
      retry.failure(message);
      Player.runFor(1.9f);
      Assert.Equal(1, runs);
      Player.runFor(0.2f);
      Assert.Equal(2, runs);
      retry.failure(message);
      Player.runFor(2.1f);
      Assert.Equal(3, runs);
      Assert.Equal(0, made);
      retry.failure(message);
      Player.runFor(2.1f);
      Assert.Equal(3, runs);
      Assert.Equal(F.some("failed 1"), reported);
    }

    [Fact]
    public void clientIdKeepsItsVariant() {
      var cfg = served().getSubConfig("ab");
      var ids = Enumerable.Range(0, 400).Select(i => ClientImpl.randomClientId).ToList();
      var first = ids.Select(id => ABTest.fromConfig("test", cfg).getAssignedVariant(id).name).ToList();
      Assert.Equal(first, ids.Select(id => ABTest.fromConfig("test", cfg).getAssignedVariant(id).name));
      Assert.InRange(first.Count(n => n == "b"), 250, 350);
      Assert.DoesNotContain("c", first);
    }

    [Fact]
    public void dsnParsesOrTellsWhyNot() {
      var dsn = SentryAPI.DSN.fromDSN("https://pub:sec@reports.example:8443/sentry/42").fold(e => throw new Exception(e), d => d);
      Assert.Equal("https://reports.example:8443/sentry/api/42/store/", dsn.reportingUrl);
      Assert.Equal("pub", dsn.keys.publicKey);
      Assert.Equal(F.some("sec"), dsn.keys.secretKey);
      foreach (var bad in new[] { "", "reports.example/42", "http://reports.example/42", "http://pub@reports.example/" })
        Assert.False(SentryAPI.DSN.fromDSN(bad).isRight, bad);
    }

    [Fact]
    public void errorLoggedThroughUnityReachesTheReportStore() {
      var dsn = SentryAPI.DSN.fromDSN("http://pub:sec@reports.example/42").fold(e => throw new Exception(e), d => d);
      var extra = new SentryAPI.ExtraData(add => add("AnalyticsClientId", "cid-7"));
      var appInfo = new ErrorReporter.AppInfo("com.example.game", "1.2", "Game");
      ErrorReporter.registerToUnity(SentryAPI.createOnError("tlpgame", dsn.reportingUrl, dsn.keys, appInfo, extra), true);
      Debug.LogWarning("only a warning");
      Debug.LogError("boom");
      var report = awaitPrinted("report /api/42/store/ Sentry ");
      Assert.Contains("sentry_key=pub", report);
      Assert.Contains("\"message\":\"boom\"", report);
      Assert.Contains("\"AnalyticsClientId\":\"cid-7\"", report);
      Assert.Contains("\"release\":\"1.2\"", report);
      Thread.Sleep(200);
      lock (printed) Assert.Single(printed, l => l.StartsWith("report"));
    }

    [Fact]
    public void analyticsEventReachesTheCollector() {
      new ClientImpl(trackingId: "UA-1", clientId: "cid-1", appName: "Game", appVersion: "1.2").Event("no-ads-iap", "try-purchase", "main menu");
      Assert.Equal("analytics v=1&tid=UA-1&cid=cid-1&t=event&an=Game&av=1.2&ec=no-ads-iap&ea=try-purchase&el=main%20menu",
        awaitPrinted("analytics "));
    }
  }
}
