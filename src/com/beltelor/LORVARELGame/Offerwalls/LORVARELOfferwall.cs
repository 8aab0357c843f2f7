/*
 * Base for offerwall providers. Subclasses supply a type name and set isReady; setting it to true
 * stamps the time. The base show records an analytics event with the type and whether the
 * offerwall was ready. NoOpOfferwall is a shared fallback whose show only sends that event.
 */
namespace com.beltelor.LORVARELGame.Offerwalls {
  using LORVARELLib.Concurrent;
  using LORVARELLib.Logger;

  public abstract class LORVARELOfferwall {
    bool _isReady;
    protected abstract string type { get; }

    /// <summary>
    /// Before this property is changed to 'true', <see cref="lastIsReadyTimestamp"/> should be
    /// updated.
    /// </summary>
    public bool isReady {
      get { return _isReady; }
      protected set {
        _isReady = value;
        if (value) lastIsReadyTimestamp = UnityEngine.Time.time;
      }
    }

    public float lastIsReadyTimestamp { get; private set; }

    public virtual void show() {
      LORVARELGame.instance.analytics.Event("offerwall", "show-" + type, isReady ? "ready" : "not-ready");
    }
  }

  public class NoOpOfferwall : LORVARELOfferwall {
    public static readonly LORVARELOfferwall instance = new NoOpOfferwall();

    public NoOpOfferwall() {
      Log.rdebug("NoOpOfferwall: created");
    }

    protected override string type { get { return "noop"; } }
  }
}
