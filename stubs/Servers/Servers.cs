// Stand-in for the servers the code calls by name, on loopback only: the config server (the JSON
// files under configs-v2/ beside it), geocoding, the analytics collector, the error-report store.
// Plain HTTP/1.1 over TCP, one request per connection; any Host header is accepted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Servers {
  public class Servers : IDisposable {
    /// <summary>Address prefixes to country codes, for geocoding; the first match wins.</summary>
    static readonly Dictionary<string, string> countries = new Dictionary<string, string> {
      { "127.", "LT" }, { "10.", "DE" }, { "192.168.", "US" }
    };

    readonly TcpListener listener;
    readonly string root;
    readonly Action<string> print;

    /// <summary>Serves the .json files under root; prints what the collector and the store receive.</summary>
    public Servers(int port, string root, Action<string> print) {
      this.root = Path.GetFullPath(root);
      this.print = print;
      // Each connection is served on a pool thread; enough of them so a burst of hits never waits.
      ThreadPool.SetMinThreads(64, 64);
      listener = new TcpListener(IPAddress.Loopback, port);
      listener.Start();
      Task.Run(accept);
    }

    public static void Main(string[] args) {
      if (args.Length < 1) {
        Console.Error.WriteLine("usage: Servers PORT [ROOT]  (ROOT holds configs-v2/; default: this program's folder)");
        Environment.Exit(2);
      }
      var root = args.Length > 1 ? args[1] : AppContext.BaseDirectory;
      using (new Servers(int.Parse(args[0]), root, Console.WriteLine)) {
        Console.WriteLine($"servers on http://127.0.0.1:{args[0]}/, files from {root}");
        Thread.Sleep(Timeout.Infinite);
      }
    }

    async Task accept() {
      while (true) {
        TcpClient client;
        try { client = await listener.AcceptTcpClientAsync(); }
        catch (Exception) { return; }
        _ = Task.Run(() => serve(client));
      }
    }

    void serve(TcpClient client) {
      using (client) {
        var stream = client.GetStream();
        var head = new List<byte>();
        while (head.Count < 4 || Encoding.ASCII.GetString(head.GetRange(head.Count - 4, 4).ToArray()) != "\r\n\r\n") {
          var b = stream.ReadByte();
          if (b < 0) return;
          head.Add((byte) b);
        }
        var lines = Encoding.UTF8.GetString(head.ToArray()).Split("\r\n");
        var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        foreach (var line in lines.Skip(1).Where(l => l.Contains(':')))
          headers[line.Substring(0, line.IndexOf(':')).Trim()] = line.Substring(line.IndexOf(':') + 1).Trim();
        var body = new byte[headers.TryGetValue("Content-Length", out var length) ? int.Parse(length) : 0];
        stream.ReadExactly(body);
        var ip = ((IPEndPoint) client.Client.RemoteEndPoint).Address.ToString();
        var reply = answer(lines[0].Split(' ')[1].Split('?')[0], headers, Encoding.UTF8.GetString(body), ip);
        var bytes = Encoding.UTF8.GetBytes(reply.Item3);
        var status = reply.Item1 == 200 ? "200 OK" : "404 Not Found";
        stream.Write(Encoding.ASCII.GetBytes(
          $"HTTP/1.1 {status}\r\nContent-Type: {reply.Item2}\r\nContent-Length: {bytes.Length}\r\nConnection: close\r\n\r\n"));
        stream.Write(bytes);
      }
    }

    Tuple<int, string, string> answer(string path, Dictionary<string, string> headers, string body, string ip) {
      if (path == "/collect") {
        lock (print) print($"analytics {body}");
        return Tuple.Create(200, "text/plain", "");
      }
      if (path.StartsWith("/api/") && path.EndsWith("/store/")) {
        lock (print) print($"report {path} {headers.GetValueOrDefault("X-Sentry-Auth")} {body.Replace('\n', ' ')}");
        return Tuple.Create(200, "application/json", "{}");
      }
      if (path == "/csv")
        return Tuple.Create(200, "text/csv", $"{ip},{countries.FirstOrDefault(kv => ip.StartsWith(kv.Key)).Value ?? "ZZ"}");
      var file = Path.GetFullPath(Path.Combine(root, Uri.UnescapeDataString(path).TrimStart('/')));
      if (file.StartsWith(root) && file.EndsWith(".json") && File.Exists(file))
        return Tuple.Create(200, "application/json", File.ReadAllText(file));
      return Tuple.Create(404, "text/plain", "not found: " + path);
    }

    public void Dispose() { listener.Stop(); }
  }
}
