/*
 * Checks how configuration start-up fails: a required key removed from the served config, and a
 * geocoder host that does not answer.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

namespace Tests.Framework {
  public class ConfigTest {
    [Fact]
    public void aConfigMissingARequiredKeyFailsWrappedAndLogged() {
      using (var h = new Harness(cfg => cfg["ads"]["admob"].AsObject().Remove("publisher-id"))) {
        var logged = new List<string>();
        // Only exception-level log messages are kept.
        Application.logMessageReceived += (message, _, type) => { if (type == LogType.Exception) logged.Add(message); };
        var failure = Harness.await(h.start().configuration).exception.get;
        Assert.IsType<LORVARELConfig.LORVARELConfigInitializationError>(failure);
        Assert.Contains("publisher-id", failure.InnerException.Message);
        Assert.Contains(logged, m => m.Contains("LORVARELConfigInitializationError"));
        // An event with no label ends in a slash, as Harness builds "category/action/label".
        Assert.Contains("errors/config/", h.events);
      }
    }

    [Fact]
    public void withNoGeocoderAnsweringTheCountryIsUnknown() {
      using (var h = new Harness()) {
        // Port 1 on loopback is expected to refuse. This suffix pattern wins over the "*" entry
        // that serve set, and the lock matches the one mapHost takes.
        lock (WWW.hosts) WWW.hosts["*.geo.configservice.example"] = "127.0.0.1:1";
        var config = Harness.await(h.start().configuration).value.get;
        Assert.True(config.geocodeResult.isEmpty);
        var fetch = h.events.Single(e => e.StartsWith("fetches/config/"));
        // %3F%3F is the URL encoding of "??".
        Assert.Contains("country=%3F%3F&", fetch);
        Assert.StartsWith("fetches/config/https://", fetch);
        Assert.Contains("errors/geocoding/expired", h.events);
      }
    }
  }
}
