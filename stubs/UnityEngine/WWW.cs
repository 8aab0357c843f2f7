// Stand-in for Unity's WWW: real HTTP on a background task (GET, or POST with headers). The
// setting STANDIN_HOSTS maps the host names the code names to servers on this machine, e.g.
// "*.game-configs.example=127.0.0.1:5055;*=127.0.0.1:5055"; the original host goes along in the
// Host header, and a mapped https request goes to that server as plain http.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine {
  public class WWW : IDisposable {
    static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    /// <summary>Host name patterns to "host:port"; filled from STANDIN_HOSTS, settable by tests.</summary>
    public static readonly Dictionary<string, string> hosts = parseHosts(Environment.GetEnvironmentVariable("STANDIN_HOSTS"));

    public readonly string url;
    volatile bool _isDone;
    string _text, _error;
    byte[] _bytes;
    readonly Dictionary<string, string> _responseHeaders = new Dictionary<string, string>();

    public WWW(string url) : this(url, null, null) {}
    public WWW(string url, byte[] postData) : this(url, postData, null) {}

    public WWW(string url, byte[] postData, Dictionary<string, string> headers) {
      this.url = url;
      Task.Run(() => request(postData, headers));
    }

    public bool isDone => _isDone;
    public string text => _isDone ? _text : null;
    public byte[] bytes => _isDone ? _bytes : null;
    /// <summary>Null or empty when the request succeeded.</summary>
    public string error => _isDone ? _error : null;
    /// <summary>Header names upper-cased, as Unity gives them.</summary>
    public Dictionary<string, string> responseHeaders => _isDone ? _responseHeaders : new Dictionary<string, string>();

    static Dictionary<string, string> parseHosts(string setting) {
      var map = new Dictionary<string, string>();
      foreach (var entry in (setting ?? "").Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries)) {
        var kv = entry.Split('=');
        if (kv.Length == 2) map[kv[0].Trim()] = kv[1].Trim();
      }
      return map;
    }

    internal static string mapHost(string host) {
      lock (hosts) {
        if (hosts.TryGetValue(host, out var exact)) return exact;
        foreach (var kv in hosts.OrderByDescending(kv => kv.Key.Length)) {
          if (kv.Key == "*") continue;
          if (kv.Key.StartsWith("*.") && host.EndsWith(kv.Key.Substring(1))) return kv.Value;
        }
        return hosts.TryGetValue("*", out var any) ? any : null;
      }
    }

    async Task request(byte[] postData, Dictionary<string, string> headers) {
      try {
        var uri = new Uri(url);
        var mapped = mapHost(uri.Host);
        var target = mapped == null ? uri : new UriBuilder(uri) {
          Scheme = "http",
          Host = mapped.Split(':')[0],
          Port = mapped.Contains(':') ? int.Parse(mapped.Split(':')[1]) : 80
        }.Uri;
        var msg = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
        if (mapped != null) msg.Headers.Host = uri.Authority;
        if (postData != null) msg.Content = new ByteArrayContent(postData);
        if (headers != null)
          foreach (var h in headers)
            if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null) {
              msg.Content.Headers.Remove(h.Key);
              msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
        using (var response = await client.SendAsync(msg)) {
          _bytes = await response.Content.ReadAsByteArrayAsync();
          _text = System.Text.Encoding.UTF8.GetString(_bytes);
          foreach (var h in response.Headers.Concat(response.Content.Headers))
            _responseHeaders[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
          if (!response.IsSuccessStatusCode) _error = $"{(int) response.StatusCode} {response.ReasonPhrase}";
        }
      }
      catch (Exception e) {
        _error = e.InnerException?.Message ?? e.Message;
        _text = "";
      }
      _isDone = true;
    }

    public void Dispose() {}
  }
}
