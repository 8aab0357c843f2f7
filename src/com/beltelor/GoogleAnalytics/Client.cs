using System;
using System.Text;
using com.beltelor.LORVARELLib.Functional;
using com.beltelor.LORVARELLib.Logger;
using com.beltelor.LORVARELLib.Net;
using UnityEngine;

namespace com.beltelor.GoogleAnalytics {
  /// <summary>Marks a custom dimension of the analytics property, such as the screen name.</summary>
  public interface IDimension {}

  public interface Client {
    void Event(string category, string action, string label = null);
  }

  /// <summary>Posts each event as a measurement protocol hit to the analytics collector.</summary>
  public class ClientImpl : Client {
    const string collectUrl = "http://www.google-analytics.com/collect";

    readonly string trackingId, clientId, appName, appVersion;

    public ClientImpl(string trackingId, string clientId, string appName, string appVersion) {
      this.trackingId = trackingId;
      this.clientId = clientId;
      this.appName = appName;
      this.appVersion = appVersion;
    }

    /// <summary>A new random id (a UUID), for a client seen for the first time.</summary>
    public static string randomClientId { get { return Guid.NewGuid().ToString(); } }

    public void Event(string category, string action, string label = null) {
      var entries = F.list(
        F.t("v", "1"), F.t("tid", trackingId), F.t("cid", clientId), F.t("t", "event"),
        F.t("an", appName), F.t("av", appVersion), F.t("ec", category), F.t("ea", action)
      );
      if (label != null) entries.Add(F.t("el", label));
      var body = QueryString.build(entries);
      if (Log.isDebug) Log.rdebug("[GA] event: " + body);
      new WWW(collectUrl, Encoding.UTF8.GetBytes(body));
    }
  }

  public class ClientNoOpImpl : Client {
    public void Event(string category, string action, string label = null) {}
  }
}
