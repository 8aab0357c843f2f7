using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using Assets.Code;
using Assets.Code.Models;
using com.beltelor.LORVARELGame;
using com.beltelor.LORVARELLib.Concurrent;
using UnityEngine;

namespace Tests.Framework {
  /// <summary>
  /// Starts the framework as Main does, against the servers stand-in serving the sample config,
  /// edited by the test.
  /// </summary>
  class Harness : IDisposable {
    readonly string root = Directory.CreateTempSubdirectory().FullName;
    readonly List<string> printed = new List<string>();
    readonly Servers.Servers servers;

    public Harness(Action<JsonNode> editConfig = null, RuntimePlatform platform = RuntimePlatform.Android) {
      Player.reset();
      typeof(LORVARELGame).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
      Application.platform = platform;
      servers = serve(root, printed);
      var config = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "configs-v2/fun-kid-racings.json")));
      editConfig?.Invoke(config["tlpgame"]);
      Directory.CreateDirectory(Path.Combine(root, "configs-v2"));
      File.WriteAllText(Path.Combine(root, "configs-v2/fun-kid-racings.json"), config.ToJsonString());
    }

    /// <summary>Starts the servers stand-in on a free loopback port, every host name mapped to it.</summary>
    public static Servers.Servers serve(string root, List<string> printed) {
      var free = new TcpListener(IPAddress.Loopback, 0);
      free.Start();
      var port = ((IPEndPoint) free.LocalEndpoint).Port;
      free.Stop();
      lock (WWW.hosts) {
        WWW.hosts.Clear();
        WWW.hosts["*"] = "127.0.0.1:" + port;
      }
      return new Servers.Servers(port, root, line => { lock (printed) printed.Add(line); });
    }

    /// <summary>Builds Main's scene and runs its first frame, which sets the framework up.</summary>
    public LORVARELGame start() {
      Player.build(() => {
        var go = new GameObject("main");
        go.AddComponent<DataForGameType>().worlds = new[] { new WorldBinding() };
        go.AddComponent<Main>();
      });
      Player.frame();
      return LORVARELGame.instance;
    }

    /// <summary>Ticks frames until the future completes, waiting for the servers on the way.</summary>
    public static Try<A> await<A>(Future<A> f) {
      var end = DateTime.UtcNow.AddSeconds(15);
      while (f.value.isEmpty && DateTime.UtcNow < end) {
        Player.frame();
        Thread.Sleep(2);
      }
      return f.value.get;
    }

    /// <summary>The analytics events the collector got, as "category/action/label", once they settle.</summary>
    public List<string> events {
      get {
        for (int count = -1, same = 0; same < 3; Thread.Sleep(100)) {
          int now;
          lock (printed) now = printed.Count;
          same = now == count ? same + 1 : 0;
          count = now;
        }
        lock (printed) return printed.Where(l => l.StartsWith("analytics ")).Select(l => {
          var q = l.Substring(10).Split('&').Select(kv => kv.Split('=')).ToDictionary(kv => kv[0], kv => Uri.UnescapeDataString(kv[1]));
          return $"{q["ec"]}/{q["ea"]}/{(q.ContainsKey("el") ? q["el"] : "")}";
        }).ToList();
      }
    }

    public void Dispose() {
      servers.Dispose();
      Player.reset();
      Directory.Delete(root, true);
    }
  }
}
