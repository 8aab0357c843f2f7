/*
 * Loads a JSON object over the web and reads typed values from it by dotted key paths. apply
 * fetches the url, checks the served content type and parses the body, and parse keeps a detached
 * copy of the root element. Each getter runs lookup to walk the path, then a converter that gives
 * none for a wrong type; opt turns that none into a ParsingError, and get also throws when the key
 * is missing. Sub-configs carry the scope they were read from, so error messages name the full
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using com.beltelor.LORVARELLib.Concurrent;
using com.beltelor.LORVARELLib.Extensions;
using com.beltelor.LORVARELLib.Functional;
using UnityEngine;

namespace com.beltelor.LORVARELLib.Configuration {
  /// <summary>
  /// A JSON object read by dotted paths ("ads.admob"). A get of a missing key or of a value of
  /// another type throws, naming the key's full path; an opt gives none for a missing key.
  /// </summary>
  public interface IConfig {
    string getString(string key);
    Option<string> optString(string key);
    int getInt(string key);
    Option<int> optInt(string key);
    float getFloat(string key);
    Option<float> optFloat(string key);
    bool getBool(string key);
    Option<bool> optBool(string key);
    IConfig getSubConfig(string key);
    Option<IConfig> optSubConfig(string key);
    List<int> getIntList(string key);
    List<IConfig> getSubConfigList(string key);
  }

  public class Config : IConfig {
    /// <summary>The response is not of the expected content type, or not a JSON object.</summary>
    public class ConfigContentError : Exception {
      public ConfigContentError(string message, Exception inner = null) : base(message, inner) {}
    }

    /// <summary>A key is missing or holds a value of another type.</summary>
    public class ParsingError : Exception {
      public ParsingError(string message) : base(message) {}
    }

    /// <summary>Fetches the url and parses its JSON object, if served as contentType.</summary>
    public static Future<IConfig> apply(string url, string contentType) {
      return ASync.wwwFuture(new WWW(url)).map(www => {
        // A missing header becomes the empty string, which then fails the content type check.
        var served = www.responseHeaders.get("CONTENT-TYPE").getOrElse("");
        // Parameters after the first semicolon are dropped, so "application/json; charset=utf-8"
        // compares as "application/json".
        if (served.Split(';')[0].Trim() != contentType)
          throw new ConfigContentError($"Expected content type '{contentType}' from {url}, got '{served}'");
        // Errors thrown here fail the returned future instead of escaping, as map catches mapper
        // exceptions.
        return parse(www.text, url);
      }, "Config.apply " + url);
    }

    static IConfig parse(string json, string source) {
      JsonElement root;
      try {
        // The document is disposed when the using block ends, so the root is cloned to stay
        // readable afterwards.
        using (var doc = JsonDocument.Parse(json)) root = doc.RootElement.Clone();
      }
      catch (JsonException e) {
        throw new ConfigContentError($"Content from {source} is not JSON: {json.trimTo(200)}", e);
      }
      if (root.ValueKind != JsonValueKind.Object)
        throw new ConfigContentError($"Content from {source} is not a JSON object: {json.trimTo(200)}");
      // The root has the empty scope, so its paths are the bare keys.
      return new Config(root, "");
    }

    readonly JsonElement json;
    readonly string scope;

    Config(JsonElement json, string scope) {
      this.json = json;
      this.scope = scope;
    }

    /// <summary>
    /// With scope "ads" and key "admob" the path is "ads.admob".
    /// </summary>
    string path(string key) { return scope == "" ? key : scope + "." + key; }

    Option<JsonElement> lookup(string key) {
      var current = json;
      // A step into a value that is not an object counts as missing, so for "a.b" with a number at
      // "a" a get reports "a.b" as missing, not as the wrong type.
      foreach (var part in key.Split('.')) {
        if (current.ValueKind != JsonValueKind.Object || !current.TryGetProperty(part, out current))
          return F.none<JsonElement>();
      }
      // A JSON null is treated like an absent key.
      return current.ValueKind == JsonValueKind.Null ? F.none<JsonElement>() : F.some(current);
    }

    A get<A>(string key, string typeName, Fn<JsonElement, Option<A>> convert) {
      // This throw covers only a missing key; a wrong type has already thrown inside opt.
      return opt(key, typeName, convert).getOrElse(() => {
        throw new ParsingError($"Key '{path(key)}' is missing");
      });
    }

    Option<A> opt<A>(string key, string typeName, Fn<JsonElement, Option<A>> convert) {
      // An opt gives none only when the key is missing; a value of the wrong type still throws.
      return lookup(key).map(e => convert(e).getOrElse(() => {
        throw new ParsingError($"Key '{path(key)}' is not {typeName}: {e.GetRawText().trimTo(200)}");
      }));
    }

    static Option<string> asString(JsonElement e) {
      return e.ValueKind == JsonValueKind.String ? F.some(e.GetString()) : F.none<string>();
    }

    static Option<int> asInt(JsonElement e) {
      int i;
      // A fraction such as 1.5, or a number outside the int range, fails TryGetInt32 and is
      // reported as not an int.
      return e.ValueKind == JsonValueKind.Number && e.TryGetInt32(out i) ? F.some(i) : F.none<int>();
    }

    static Option<float> asFloat(JsonElement e) {
      return e.ValueKind == JsonValueKind.Number ? F.some(e.GetSingle()) : F.none<float>();
    }

    static Option<bool> asBool(JsonElement e) {
      return e.ValueKind == JsonValueKind.True || e.ValueKind == JsonValueKind.False
        ? F.some(e.GetBoolean()) : F.none<bool>();
    }

    Fn<JsonElement, Option<IConfig>> asConfig(string key) {
      // The sub-config's scope is its full path, so its own errors name keys from the root.
      return e => e.ValueKind == JsonValueKind.Object
        ? F.some<IConfig>(new Config(e, path(key))) : F.none<IConfig>();
    }

    Fn<JsonElement, Option<List<A>>> asList<A>(Fn<JsonElement, int, Option<A>> convert) {
      return e => {
        if (e.ValueKind != JsonValueKind.Array) return F.none<List<A>>();
        var items = e.EnumerateArray().Select((item, idx) => convert(item, idx)).ToList();
        // One bad item makes the whole value count as not a list of that type; an empty array
        // gives an empty list.
        return items.All(o => o.isDefined) ? F.some(items.Select(o => o.get).ToList()) : F.none<List<A>>();
      };
    }

    public string getString(string key) { return get(key, "a string", asString); }
    public Option<string> optString(string key) { return opt(key, "a string", asString); }
    public int getInt(string key) { return get(key, "an int", asInt); }
    public Option<int> optInt(string key) { return opt(key, "an int", asInt); }
    public float getFloat(string key) { return get(key, "a number", asFloat); }
    public Option<float> optFloat(string key) { return opt(key, "a number", asFloat); }
    public bool getBool(string key) { return get(key, "a bool", asBool); }
    public Option<bool> optBool(string key) { return opt(key, "a bool", asBool); }
    public IConfig getSubConfig(string key) { return get(key, "an object", asConfig(key)); }
    public Option<IConfig> optSubConfig(string key) { return opt(key, "an object", asConfig(key)); }

    public List<int> getIntList(string key) {
      return get(key, "a list of ints", asList((e, _) => asInt(e)));
    }

    public List<IConfig> getSubConfigList(string key) {
      // Each item gets an indexed scope, so a missing "name" in the third item of "variants" is
      // reported as "variants[2].name".
      return get(key, "a list of objects", asList((e, idx) => asConfig(key + "[" + idx + "]")(e)));
    }

    public override string ToString() {
      return $"Config({(scope == "" ? "root" : scope)}: {json.GetRawText()})";
    }
  }
}
